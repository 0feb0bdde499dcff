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
            return new MechanicalConnector { Position = new Point3d(x, 0, 0) };
        }

        [Fact]
        public void PairsOutWithNearestInWithin300AndTakesEachInOnce()
        {
            MechanicalConnector outA = At(1000), outB = At(1010), outFar = At(5000), inNear = At(1100), inBeyond = At(5300);
            Matrix3d lifted = Matrix3d.Displacement(new Vector3d(0, 0, 1500));
            var outs = new Dictionary<MechanicalConnector, Matrix3d> { { outA, lifted }, { outB, lifted }, { outFar, lifted } };
            var ins = new Dictionary<MechanicalConnector, Matrix3d> { { inNear, lifted }, { inBeyond, lifted } };

            var pairs = new ConnectionLogics(outs, ins).FindConnectedConnectors();

            var pair = Assert.Single(pairs);
            Assert.Same(outA, pair.Item1);
            Assert.Same(inNear, pair.Item2);
        }
    }
}
