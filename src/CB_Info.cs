/*
 * Holds the connectors found in one block reference together with that reference's block
 * transform. Callers apply the transform to each connector's local Position to get world
 * coordinates.
 */
using System.Collections.Generic;
using System.Text;
using Autodesk.AutoCAD.Geometry;

namespace CB_Tool
{
    internal class CB_Info
    {
        public List<MechanicalConnector> connectors { get; set; }

        public Matrix3d matrix { get; set; }

        public CB_Info()
        {
            connectors = new List<MechanicalConnector>();
        }

        /// <summary>
        /// Emptiness depends on the connector list alone, and the matrix is not looked at.
        /// </summary>
        public bool IsEmpty()
        {
            return connectors.Count == 0;
        }

        /// <summary>
        /// Numbers the connectors from 0 in list order. For example, two connectors print as
        /// "Connector 0" and then "Connector 1", each followed by its multi-line description.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            int index = 0;
            foreach (MechanicalConnector connector in connectors)
            {
                sb.AppendLine(string.Format("Connector {0}", index++));
                sb.AppendLine(connector.ToString());
            }
            return sb.ToString();
        }
    }
}
