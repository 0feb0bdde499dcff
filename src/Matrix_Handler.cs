using Autodesk.AutoCAD.Geometry;

namespace Matrix_Functions
{
    public static class Matrix_Handler
    {
        /// <summary>
        /// Keeps the origin of matrix and stands it upright: X is its X axis projected onto the
        /// world XY plane, Z is world Z and Y = Z x X.
        /// </summary>
        public static Matrix3d FlattenMatrixByX(Matrix3d matrix)
        {
            CoordinateSystem3d system = matrix.CoordinateSystem3d;
            Point3d o = system.Origin;
            Vector3d x = new Vector3d(system.Xaxis.X, system.Xaxis.Y, 0).GetNormal();
            Vector3d z = new Vector3d(0, 0, 1);
            Vector3d y = z.CrossProduct(x);
            return new Matrix3d(new double[] { x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z, 0, 0, 0, 1 });
        }
    }
}
