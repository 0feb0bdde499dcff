/*
 * Defines two AutoCAD commands. CBB keeps prompting for CB command text and passes each line to
 * one Command_Execution, stopping when the prompt yields no string. CBS takes a selection of
 * blocks and a floor height, and collects every connector of those blocks into In and Out maps,
 * each connector paired with its block transform. It pairs Out connectors with In connectors
 * through ConnectionLogics. For each pair whose In connector is Straight, it inserts a dynamic
 * support block at floor level, plus a cross-brace block when the support's height exceeds 700.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using User_Functions;

namespace CB_Tool
{
    public class Commands
    {
        [CommandMethod("CBB")]
        public void cmdCbb()
        {
            String command;
            // One instance serves the whole CBB run, so a blank line can repeat the previous
            // clause across loop passes.
            Command_Execution ce = new Command_Execution();

            while (true)
            {
                // The loop's only exit is a string prompt that does not succeed.
                bool hasString = User_Handler.TryGetString("\nPlease input CB command : ", out command);
                
                    if (hasString == false)
                        return;
                    else
                    {
                        ce.executeCommand(command);
                    }
                
            }
        }

        [CommandMethod("CBS")]
        public void cmdCbs()
        {
            bool hasEntity = User_Handler.TrySelectEntities("Please select elements : ", out Autodesk.AutoCAD.DatabaseServices.ObjectId[] ids);
            if(hasEntity && ids != null && ids.Count()>0)
            {
                // The saved Floor setting is offered as the default value.
                bool gotFloorHeight = User_Handler.TryGetDouble(new Autodesk.AutoCAD.EditorInput.PromptDoubleOptions("Please specify the floor height : ") { DefaultValue = CB_Tool.Properties.Settings.Default.Floor }, out double? floorHeight);
                if(gotFloorHeight && floorHeight.HasValue)
                {
                    // The cast truncates toward zero, so 1234.9 becomes 1234. This whole number is
                    // both saved and used for every height below.
                    long floor = (long)floorHeight.Value;
                    CB_Tool.Properties.Settings.Default.Floor=floor ;
                    CB_Tool.Properties.Settings.Default.Save();

                    //find a block and then make a support
                    //always use 2c block
                    Support_Logics sl = new Support_Logics();
                    // The same support block is used for every pair. Its drawing file is looked up
                    // in the configured dynamic folder with ".dwg" appended.
                    string blockDefinitionFilePath = System.IO.Path.Combine(sl.DynamicBlockPath, sl.StandardDynamicSupportFileName + ".dwg");
                    Autodesk.AutoCAD.DatabaseServices.ObjectId supportBlockId = sl.LoadBlockDefinition(sl.StandardDynamicSupportBlockName, blockDefinitionFilePath);
                    // A null id means the block was neither in the drawing nor loadable from the
                    // file, so no support can be placed at all.
                    if(supportBlockId == Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                    {
                        User_Handler.WriteLine(string.Format("loading {0} failed.", sl.StandardDynamicSupportBlockName));
                        return;
                    }

                    // Only blocks that yield at least one connector are kept.
                    Dictionary<Autodesk.AutoCAD.DatabaseServices.ObjectId, CB_Info> cbs = new Dictionary<Autodesk.AutoCAD.DatabaseServices.ObjectId, CB_Info>();
                    foreach(Autodesk.AutoCAD.DatabaseServices.ObjectId id in ids)
                    {
                        CB_Info info=null;
                        
                        bool getCBInfo=Block_Analyser.TryParseCBInfo(id, out info);
                        if(!getCBInfo || info==null || info.connectors.Count == 0)
                        {
                            continue;
                        }
                        cbs.Add(id, info);
                    }

                    Dictionary<MechanicalConnector, Matrix3d> outConnectorMap = new Dictionary<MechanicalConnector, Matrix3d>();
                    Dictionary<MechanicalConnector, Matrix3d> inConnectorMap = new Dictionary<MechanicalConnector, Matrix3d>();
                    HashSet<MechanicalConnector> connectorsConnected = new HashSet<MechanicalConnector>();

                    //generate connector maps
                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in cbs.Keys)
                    {
                        foreach (MechanicalConnector mc in cbs[id].connectors)
                        {
                            // Direction must equal "In" or "Out" exactly, case included. Any other
                            // value, including null, is reported and left out of both maps.
                            if (mc.Direction == "In")
                            {
                                // Keys are connector instances, each freshly deserialized, and
                                // each keeps its own block's transform for turning its local
                                // Position into world coordinates.
                                inConnectorMap.Add(mc, cbs[id].matrix);
                            }
                            else if (mc.Direction == "Out")
                            {
                                outConnectorMap.Add(mc, cbs[id].matrix);
                            }
                            else
                            {
                                User_Handler.WriteLine(string.Format("Unknown connector : \n {0}", mc));
                            }
                        }
                    }
                    // Each returned tuple holds the Out connector as Item1 and the In connector as
                    // Item2.
                    ConnectionLogics logic = new ConnectionLogics(outConnectorMap, inConnectorMap);
                    List<Tuple<MechanicalConnector, MechanicalConnector>> connections=logic.FindConnectedConnectors();
                    User_Handler.WriteLine(string.Format("connector pairs : {0}", connections.Count));
                    foreach(Tuple<MechanicalConnector,MechanicalConnector> connection in connections)
                    {
                        MechanicalConnector outConnector = connection.Item1;
                        MechanicalConnector inConnector = connection.Item2;
                        // Only pairs whose In connector is exactly "Straight" get a support; other
                        // pairs are skipped without a message.
                        if (inConnector.Orientation != "Straight")
                            continue;

                        Matrix3d matrix = Matrix_Functions.Matrix_Handler.FlattenMatrixByX(inConnectorMap[inConnector]);

                        // Both points are turned into world coordinates with their own block
                        // transforms.
                        Point3d outPoint = outConnector.Position.TransformBy(outConnectorMap[outConnector]);
                        Point3d inPoint = inConnector.Position.TransformBy(inConnectorMap[inConnector]);

                        //rotate by x so that it could be aligned with normal
                        matrix = matrix.PostMultiplyBy(Matrix3d.Rotation(System.Math.PI / 2, new Vector3d(1, 0, 0), new Point3d()));

                        // If the two connector points are more than 1 unit apart, the frame is
                        // shifted by half the gap toward the Out point so the support sits midway.
                        // For example, In at (0,0,500) and Out at (200,0,500) shift it by
                        // (100,0,0).
                        Matrix3d m = Matrix3d.Identity;
                        if (outPoint.DistanceTo(inPoint) > 1.0)
                        {
                            m = Matrix3d.Displacement(inPoint.GetVectorTo(outPoint) / 2);
                            matrix = matrix.PreMultiplyBy(m);
                        }

                        // relativeHeight is the floor minus the frame origin's Z after that shift.
                        // Pre-multiplying by a Z displacement of this amount moves the origin onto
                        // the floor. For example, origin Z 2500 with floor 0 gives -2500.
                        double relativeHeight = floor - matrix.CoordinateSystem3d.Origin.Z;
                        m = Matrix3d.Displacement(new Vector3d(0, 0, relativeHeight));
                        matrix=matrix.PreMultiplyBy(m);

                        //now that the matrix is determined, place the block at the position
                        Autodesk.AutoCAD.DatabaseServices.ObjectId support=Block_Functions.Block_Handler.InsertBlockReference(supportBlockId, matrix);

                        //now set visibility and dynamic properties
                        Block_Functions.Block_Handler.SetDynamicProperty(support, "Height_1", (int)(Math.Abs(relativeHeight) + 100));
                        // Both heights are |relativeHeight| + 100, truncated to int, so a
                        // relativeHeight of -2500 gives 2600.
                        Block_Functions.Block_Handler.SetDynamicProperty(support, "Height_2", (int)(Math.Abs(relativeHeight) + 100));

                        // The visibility choices below are the same for every support: standard
                        // base plates, no cross-braces, and only the level-1 brackets set to
                        // "100".
                        Block_Functions.Block_Handler.SetVisibilityProperty(support, "Baseplate_1", "STD");
                        Block_Functions.Block_Handler.SetVisibilityProperty(support, "Baseplate_2", "STD");

                        Block_Functions.Block_Handler.SetVisibilityProperty(support, "CrossBrace_L1-A", "NO");
                        Block_Functions.Block_Handler.SetVisibilityProperty(support, "CrossBrace_L2-A", "NO");
                        Block_Functions.Block_Handler.SetVisibilityProperty(support, "CrossBrace_L3-A", "NO");
                        Block_Functions.Block_Handler.SetVisibilityProperty(support, "CrossBrace_L4-A", "NO");

                        Block_Functions.Block_Handler.SetVisibilityProperty(support, "Bracket_L1-A1", "100");
                        Block_Functions.Block_Handler.SetVisibilityProperty(support, "Bracket_L1-A2", "100");

                        Block_Functions.Block_Handler.SetVisibilityProperty(support, "Bracket_L2-A1", "NO");
                        Block_Functions.Block_Handler.SetVisibilityProperty(support, "Bracket_L2-A2", "NO");

                        Block_Functions.Block_Handler.SetVisibilityProperty(support, "Bracket_L3-A1", "NO");
                        Block_Functions.Block_Handler.SetVisibilityProperty(support, "Bracket_L3-A2", "NO");

                        Block_Functions.Block_Handler.SetVisibilityProperty(support, "Bracket_L4-A1", "NO");
                        Block_Functions.Block_Handler.SetVisibilityProperty(support, "Bracket_L4-A2", "NO");

                        //place cross-brace if needed
                        Block_Functions.Block_Handler.SetDynamicProperty(support, "Bracket_L1-A_Pos", Math.Abs(relativeHeight) - 290.0);


                        // A brace is added when the height is over 700, so |-2500| qualifies and
                        // |-600| does not. If the brace fails to load, only this pair's brace is
                        // skipped, because its support has already been inserted.
                        if(Math.Abs(relativeHeight) > 700)
                        {
                            string braceFilePath = System.IO.Path.Combine(sl.DynamicBlockPath, sl.StandardDynamicBraceFileName + ".dwg");
                            Autodesk.AutoCAD.DatabaseServices.ObjectId brace =sl.LoadBlockDefinition(sl.StandardDynamicBraceBlockName, braceFilePath);
                            if(brace == Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                            {
                                User_Handler.WriteLine(string.Format("loading {0} failed.", sl.StandardDynamicBraceBlockName));
                                continue;
                            }
                            // The brace starts again from the In block's flattened transform,
                            // without the support's rotation, midpoint shift or floor drop.
                            // Post-multiplying means the (0,-590,-100) offset is measured along
                            // that frame's own axes.
                            matrix = Matrix_Functions.Matrix_Handler.FlattenMatrixByX(inConnectorMap[inConnector]);
                            m = Matrix3d.Displacement(new Vector3d(0, -590, -100));
                            matrix = matrix.PostMultiplyBy(m);
                            Autodesk.AutoCAD.DatabaseServices.ObjectId braceInstance = Block_Functions.Block_Handler.InsertBlockReference(brace, matrix);
                            // Every brace gets the same fixed length, whatever the support height.
                            Block_Functions.Block_Handler.SetDynamicProperty(braceInstance, "Length", 1100.0);
                        }
                    }

                }
            }
        }
    }
}
