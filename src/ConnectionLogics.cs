/*
 * Pairs Out connectors with In connectors by world position, using the block transform each map
 * stores per connector. Both lists are sorted by distance from the first Out connector. Each Out
 * connector then takes the first remaining In connector, in that sorted order, that lies within
 * 300 units of it. That In connector is removed so it cannot be paired twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace CB_Tool
{
    public class ConnectionLogics
    {
        Dictionary<MechanicalConnector, Matrix3d> outConnectorMap;
        Dictionary<MechanicalConnector, Matrix3d> inConnectorMap;
        public ConnectionLogics(Dictionary<MechanicalConnector, Matrix3d> outConnectorMatrixMapping, Dictionary<MechanicalConnector, Matrix3d> inConnectorMatrixMapping)
        {
            this.outConnectorMap = outConnectorMatrixMapping;
            this.inConnectorMap = inConnectorMatrixMapping;
        }

        public List<Tuple<MechanicalConnector,MechanicalConnector>> FindConnectedConnectors()
        {
            List<Tuple<MechanicalConnector, MechanicalConnector>> result=new List<Tuple<MechanicalConnector, MechanicalConnector>>();

            List<MechanicalConnector> outConnectors=outConnectorMap.Keys.ToList();
            List<MechanicalConnector> inConnectors = inConnectorMap.Keys.ToList();

            // With no Out connectors the result is an empty list.
            if (outConnectors.Count > 0)
            {
                // Dictionary key order is not guaranteed, so the reference point is whichever Out
                // key enumerates first.
                MechanicalConnector first=outConnectors.First();
                Point3d startingPoint=first.Position.TransformBy(outConnectorMap[first]);
                outConnectors.Sort(DistanceToPoint(startingPoint, outConnectorMap));
                inConnectors.Sort(DistanceToPoint(startingPoint, inConnectorMap));

                foreach (MechanicalConnector outConnector in outConnectors)
                {
                    Point3d outPoint = outConnector.Position.TransformBy(outConnectorMap[outConnector]);
                    MechanicalConnector connectedIn=null;

                    foreach (MechanicalConnector inConnector in inConnectors)
                    {
                        // The test is strictly less than 300, so points 299.9 apart pair and
                        // points exactly 300 apart do not.
                        if (inConnector.Position.TransformBy(inConnectorMap[inConnector]).DistanceTo(outPoint) < 300.0)
                        {
                            result.Add(new Tuple<MechanicalConnector, MechanicalConnector>(outConnector, inConnector));
                            connectedIn = inConnector;
                            break;
                        }
                    }

                    // When nothing matched, connectedIn is null, Remove finds nothing and the list
                    // stays unchanged.
                    inConnectors.Remove(connectedIn);
                }
            }

            return result;
        }

        /// <summary>
        /// Sorts in ascending order of the distance from p to each connector's world point. Every
        /// connector compared must be a key in matrixMapping, or the lookup throws.
        /// </summary>
        public Comparison<MechanicalConnector> DistanceToPoint(Point3d p, Dictionary<MechanicalConnector, Matrix3d> matrixMapping)
        {
            return delegate (MechanicalConnector x, MechanicalConnector y)
            {
                Point3d xPosition = x.Position.TransformBy(matrixMapping[x]);
                Point3d yPosition = y.Position.TransformBy(matrixMapping[y]);
                return xPosition.DistanceTo(p).CompareTo(yPosition.DistanceTo(p));
            };
        }
    }
}
