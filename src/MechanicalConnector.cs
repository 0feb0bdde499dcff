/*
 * Reads connector descriptions stored as XML in Xrecords attached to point entities inside a block
 * definition. BaseConnector carries the serialized fields, and MechanicalConnector adds a Position
 * taken from the point rather than from the XML. For a block reference, ParseMechanicalConnectors
 * walks its definition and deserializes each point's Xrecord. It returns the connectors in
 * definition order, with positions in block-local coordinates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Xrecord_Functions;

namespace CB_Tool
{
    /// <summary>
    /// Class which is used to serialize MechanicalConnectorData into the XRecord of a point
    /// </summary>
    [XmlRoot("BaseConnector")]
    public class BaseConnector
    {
        [XmlElement("IsExternal")]
        public bool IsExternal { get; set; }

        /// <summary>
        /// Compared elsewhere against the exact text "Straight".
        /// </summary>
        [XmlElement("Orientation")]
        public string Orientation { get; set; }

        /// <summary>
        /// Compared elsewhere against the exact text "In" or "Out".
        /// </summary>
        [XmlElement("Direction")]
        public string Direction { get; set; }

        //default constructor for serialization
        public BaseConnector() { }

    }

    /// <summary>
    /// Class which is used in CB_Tool assemblys and block compositions
    /// </summary>
    public class MechanicalConnector : BaseConnector
    {
        // A serializer built with extra types generates a new assembly each time, so one is kept.
        static XmlSerializer connectorSerializer;

        /// <summary>
        /// Block-local coordinates; callers apply the block reference's transform to get world
        /// coordinates.
        /// </summary>
        public Point3d Position { get; set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("IsExternal : {0}", IsExternal));
            sb.AppendLine(string.Format("Orientation : {0}",  Orientation));
            sb.AppendLine(string.Format("Direction : {0}", Direction));
            sb.AppendLine(string.Format("Position : {0}", Position));
            return sb.ToString();
        }

        /// <summary>
        /// Returns an empty list when the id is not a block reference or when the block comes from
        /// an external reference. If the outer body throws, the exception is swallowed and any
        /// connectors parsed before it are still returned.
        /// </summary>
        public static List<MechanicalConnector> ParseMechanicalConnectors(ObjectId id)
        {
            List<MechanicalConnector> mcds = new List<MechanicalConnector>();
            Database db = HostApplicationServices.WorkingDatabase;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                try
                {
                    if (!(transaction.GetObject(id, OpenMode.ForRead) is BlockReference br))
                        return mcds;
                    BlockTableRecord blockDef = transaction.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                    if (blockDef.IsFromExternalReference == true)
                        return mcds;
                    Type[] extraTypes = { typeof(MechanicalConnector) };
                    // Built on the first call and cached in the static field for all later calls.
                    // The extra type lets the BaseConnector root deserialize into
                    // MechanicalConnector.
                    XmlSerializer serializer = connectorSerializer ?? (connectorSerializer = new XmlSerializer(typeof(BaseConnector), extraTypes));

                    foreach (ObjectId entId in blockDef)
                    {
                        // Only point entities can carry a connector; all other entities in the
                        // definition are passed over.
                        if (!(transaction.GetObject(entId, OpenMode.ForRead)is DBPoint dbPoint))
                            continue;
                        // A point with no record under this key returns null and is skipped.
                        string serializedObject=Xrecord_Handler.GetXrecordAsString(entId, "BesdConnector");
                        if(serializedObject==null)
                        {
                            continue;
                        }

                        using (StringReader sr = new StringReader(serializedObject))
                        {
                            try
                            {
                                // The cast requires the XML to describe a MechanicalConnector. A
                                // point whose XML fails to deserialize or cast drops only that
                                // point.
                                MechanicalConnector mcd = (MechanicalConnector)serializer.Deserialize(sr);
                                // The position always comes from the point, whatever the XML
                                // holds.
                                mcd.Position = dbPoint.Position;
                                mcds.Add(mcd);
                            }
                            catch(Exception)
                            {
                                continue;
                            }
                            
                        }
                        
                    }

                }
                catch (Exception)
                {
                }
                finally
                {
                    // Committed in finally, so early returns and swallowed exceptions still close
                    // the transaction.
                    transaction.Commit();
                }
            }
            
            return mcds;
        }
    }
}
