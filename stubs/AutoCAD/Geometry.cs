// Stand-in for the host's API (Autodesk.AutoCAD.Geometry): points, vectors and 4x4 matrices.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Point3d TransformBy(Matrix3d m)
        {
            return new Point3d(m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z + m[0, 3],
                               m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z + m[1, 3],
                               m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z + m[2, 3]);
        }

        public Vector3d GetVectorTo(Point3d p) { return new Vector3d(p.X - X, p.Y - Y, p.Z - Z); }

        public double DistanceTo(Point3d p) { return GetVectorTo(p).Length; }

        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z); }
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double Length { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }

        public Vector3d GetNormal() { return this / Length; }

        public Vector3d CrossProduct(Vector3d v) { return new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X); }

        public static Vector3d operator /(Vector3d v, double d) { return new Vector3d(v.X / d, v.Y / d, v.Z / d); }
    }

    public struct CoordinateSystem3d
    {
        /// <summary>
        /// Holds only an origin and an X axis, whereas AutoCAD's CoordinateSystem3d also gives the
        /// Y and Z axes.
        /// </summary>
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis) { Origin = origin; Xaxis = xAxis; }

        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
    }

    /// <summary>A 4x4 matrix, row by row; points are columns, so a matrix applied after m is M x m.</summary>
    public struct Matrix3d
    {
        readonly double[] data;

        public Matrix3d(double[] data) { this.data = (double[])data.Clone(); }

        public double this[int row, int column] { get { return data[row * 4 + column]; } }

        public static Matrix3d Identity { get { return Displacement(new Vector3d(0, 0, 0)); } }

        public static Matrix3d Displacement(Vector3d v)
        {
            return new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });
        }

        /// <summary>Rotates by angle (radians, right-handed) about the axis through center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d k = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double[] r =
            {
                c + t * k.X * k.X, t * k.X * k.Y - s * k.Z, t * k.X * k.Z + s * k.Y, 0,
                t * k.X * k.Y + s * k.Z, c + t * k.Y * k.Y, t * k.Y * k.Z - s * k.X, 0,
                t * k.X * k.Z - s * k.Y, t * k.Y * k.Z + s * k.X, c + t * k.Z * k.Z, 0,
                0, 0, 0, 1
            };
            Vector3d back = center.TransformBy(new Matrix3d(r)).GetVectorTo(center);
            return Displacement(back).PostMultiplyBy(new Matrix3d(r));
        }

        /// <summary>this x right.</summary>
        public Matrix3d PostMultiplyBy(Matrix3d right)
        {
            double[] product = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        product[i * 4 + j] += this[i, k] * right[k, j];
            return new Matrix3d(product);
        }

        /// <summary>left x this.</summary>
        public Matrix3d PreMultiplyBy(Matrix3d left) { return left.PostMultiplyBy(this); }

        public CoordinateSystem3d CoordinateSystem3d
        {
            get { return new CoordinateSystem3d(new Point3d(this[0, 3], this[1, 3], this[2, 3]), new Vector3d(this[0, 0], this[1, 0], this[2, 0])); }
        }
    }
}
