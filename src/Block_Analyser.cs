/*
 * Reads a block reference's transform and the connectors parsed from its definition into a
 * CB_Info, and reports success only when at least one connector was found.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace CB_Tool
{
    public static class Block_Analyser
    {
        /// <summary>
        /// Returns false if the id is not a block reference or if reading throws. Otherwise it
        /// returns true only when at least one connector was parsed, so a block with no connector
        /// points also gives false even though info already holds its transform.
        /// </summary>
        internal static bool TryParseCBInfo(ObjectId id,out CB_Info info)
        {
            info = new CB_Info();
            Database db =HostApplicationServices.WorkingDatabase;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                try
                {
                    if (!(transaction.GetObject(id, OpenMode.ForRead) is BlockReference br))
                        return false;
                    info.matrix = br.BlockTransform;
                    // ParseMechanicalConnectors starts its own transaction while this one is still
                    // open, so that transaction nests inside this one.
                    info.connectors.AddRange(MechanicalConnector.ParseMechanicalConnectors(id));
                    
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    // Commit runs in finally, so the transaction is closed on the early return, on
                    // an exception and on success alike.
                    transaction.Commit();
                }
            }
            
            return !info.IsEmpty();
        }
    }
}
