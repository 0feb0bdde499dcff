/*
 * Tests how ConnectionLogics.FindConnectedConnectors pairs out connectors with in connectors. Each
 * connector is built with only a Position on the x axis, and each has a transform matrix. The
 * cases check the distance limit, that each in connector is taken once, and that pairing still
 * holds when distances tie.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using CB_Tool;
using Xunit;

namespace CB_Tool.Tests
{
    public class ConnectionLogicsTests
    {
        static MechanicalConnector At(double x)
        {
            // Only Position is set, so pairing here can depend on nothing else the connector
            // holds.
            return new MechanicalConnector { Position = new Point3d(x, 0, 0) };
        }

        [Fact]
        public void PairsOutWithNearestInWithin300AndTakesEachInOnce()
        {
            // outB is 90 from inNear and outA is 100 from it, yet outA is expected to get it, so
            // an in connector already taken is not given to a nearer out connector; outFar and
            // inBeyond are exactly 300 apart and must stay unpaired.
            MechanicalConnector outA = At(1000), outB = At(1010), outFar = At(5000), inNear = At(1100), inBeyond = At(5300);
            // Every connector gets the same matrix, so none is shifted relative to another.
            Matrix3d lifted = Matrix3d.Displacement(new Vector3d(0, 0, 1500));
            var outs = new Dictionary<MechanicalConnector, Matrix3d> { { outA, lifted }, { outB, lifted }, { outFar, lifted } };
            var ins = new Dictionary<MechanicalConnector, Matrix3d> { { inNear, lifted }, { inBeyond, lifted } };

            var pairs = new ConnectionLogics(outs, ins).FindConnectedConnectors();

            var pair = Assert.Single(pairs);
            Assert.Same(outA, pair.Item1);
            Assert.Same(inNear, pair.Item2);
        }

        [Fact]
        public void PairsEveryJointWhenConnectorsLieAtEqualDistances()
        {
            // Seventeen joints on a line, eight each side of the first out connector, so
            // distances tie.
            var outs = new Dictionary<MechanicalConnector, Matrix3d>();
            var ins = new Dictionary<MechanicalConnector, Matrix3d>();
            // Positions run from -24000 to 24000 in steps of 3000, so each out connector lies at
            // distance 0 from one in connector and exactly 3000 from its neighbours.
            foreach (int k in new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, -1, -2, -3, -4, -5, -6, -7, -8 })
            {
                outs.Add(At(3000 * k), Matrix3d.Identity);
                ins.Add(At(3000 * k), Matrix3d.Identity);
            }

            var pairs = new ConnectionLogics(outs, ins).FindConnectedConnectors();

            Assert.Equal(17, pairs.Count);
            // The pairs must be the coincident ones, not neighbours at equal distances.
            Assert.All(pairs, pair => Assert.Equal(pair.Item1.Position, pair.Item2.Position));
        }
    }
}
