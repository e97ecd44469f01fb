// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry: points, vectors and matrices, computed for real.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Point3d : IEquatable<Point3d>
    {
        public readonly double X, Y, Z;
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(double[] xyz) : this(xyz[0], xyz[1], xyz.Length > 2 ? xyz[2] : 0) { }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double DistanceTo(Point3d p) => (p - this).Length;
        public Point3d Add(Vector3d v) => this + v;
        public Vector3d GetAsVector() => new Vector3d(X, Y, Z);
        public Point3d TransformBy(Matrix3d m) => m * this;
        public bool IsEqualTo(Point3d p) => IsEqualTo(p, Tolerance.Global);
        public bool IsEqualTo(Point3d p, Tolerance t) => DistanceTo(p) <= t.EqualPoint;
        public double[] ToArray() => new[] { X, Y, Z };
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d a, Vector3d v) => new Point3d(a.X + v.X, a.Y + v.Y, a.Z + v.Z);
        public bool Equals(Point3d p) => X == p.X && Y == p.Y && Z == p.Z;
        public override bool Equals(object o) => o is Point3d p && Equals(p);
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() * 31 ^ Z.GetHashCode() * 17;
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public partial struct Point2d : IEquatable<Point2d>
    {
        public readonly double X, Y;
        public Point2d(double x, double y) { X = x; Y = y; }
        public static Point2d Origin => new Point2d(0, 0);
        public double DistanceTo(Point2d p) => Math.Sqrt((p.X - X) * (p.X - X) + (p.Y - Y) * (p.Y - Y));
        public double[] ToArray() => new[] { X, Y };
        public static bool operator ==(Point2d a, Point2d b) => a.Equals(b);
        public static bool operator !=(Point2d a, Point2d b) => !a.Equals(b);
        public bool Equals(Point2d p) => X == p.X && Y == p.Y;
        public override bool Equals(object o) => o is Point2d p && Equals(p);
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() * 31;
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1})", X, Y);
    }

    public partial struct Vector3d : IEquatable<Vector3d>
    {
        public readonly double X, Y, Z;
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public Vector3d GetNormal() { double l = Length; return l == 0 ? this : new Vector3d(X / l, Y / l, Z / l); }
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public static Vector3d operator *(double s, Vector3d v) => new Vector3d(s * v.X, s * v.Y, s * v.Z);
        public static Vector3d operator *(Vector3d v, double s) => s * v;
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public bool Equals(Vector3d v) => X == v.X && Y == v.Y && Z == v.Z;
        public override bool Equals(object o) => o is Vector3d v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() * 31 ^ Z.GetHashCode() * 17;
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    /// <summary>A 4x4 transformation matrix, row major.</summary>
    public partial struct Matrix3d
    {
        private readonly double[] m;
        public Matrix3d(double[] values) { m = values; }
        /// <summary>
        /// A null array stands for identity, so default(Matrix3d) acts as the identity here. In
        /// AutoCAD, default(Matrix3d) has every element zero.
        /// </summary>
        private double[] M => m ?? new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        public static Matrix3d Identity => new Matrix3d(null);
        public double this[int row, int col] => M[row * 4 + col];
        public static Matrix3d Displacement(Vector3d v) => new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d a = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new double[]
            {
                t * a.X * a.X + c, t * a.X * a.Y - s * a.Z, t * a.X * a.Z + s * a.Y, 0,
                t * a.X * a.Y + s * a.Z, t * a.Y * a.Y + c, t * a.Y * a.Z - s * a.X, 0,
                t * a.X * a.Z - s * a.Y, t * a.Y * a.Z + s * a.X, t * a.Z * a.Z + c, 0,
                0, 0, 0, 1
            };
            var rot = new Matrix3d(r);
            return Displacement(center.GetAsVector()) * rot * Displacement(-center.GetAsVector());
        }
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromX, Vector3d fromY, Vector3d fromZ,
            Point3d toOrigin, Vector3d toX, Vector3d toY, Vector3d toZ)
        {
            var from = new Matrix3d(new double[] { fromX.X, fromY.X, fromZ.X, fromOrigin.X, fromX.Y, fromY.Y, fromZ.Y, fromOrigin.Y, fromX.Z, fromY.Z, fromZ.Z, fromOrigin.Z, 0, 0, 0, 1 });
            var to = new Matrix3d(new double[] { toX.X, toY.X, toZ.X, toOrigin.X, toX.Y, toY.Y, toZ.Y, toOrigin.Y, toX.Z, toY.Z, toZ.Z, toOrigin.Z, 0, 0, 0, 1 });
            return to * from.Inverse();
        }
        public Matrix3d Inverse()
        {
            // general 4x4 inverse by Gauss-Jordan elimination
            double[] a = (double[])M.Clone(), inv = (double[])Identity.M.Clone();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[p * 4 + c])) p = r;
                for (int k = 0; k < 4; k++)
                {
                    double t = a[c * 4 + k]; a[c * 4 + k] = a[p * 4 + k]; a[p * 4 + k] = t;
                    t = inv[c * 4 + k]; inv[c * 4 + k] = inv[p * 4 + k]; inv[p * 4 + k] = t;
                }
                double d = a[c * 4 + c];
                for (int k = 0; k < 4; k++) { a[c * 4 + k] /= d; inv[c * 4 + k] /= d; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    double f = a[r * 4 + c];
                    for (int k = 0; k < 4; k++) { a[r * 4 + k] -= f * a[c * 4 + k]; inv[r * 4 + k] -= f * inv[c * 4 + k]; }
                }
            }
            return new Matrix3d(inv);
        }
        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++) r[i * 4 + j] += a[i, k] * b[k, j];
            return new Matrix3d(r);
        }
        public static Point3d operator *(Matrix3d a, Point3d p) => new Point3d(
            a[0, 0] * p.X + a[0, 1] * p.Y + a[0, 2] * p.Z + a[0, 3],
            a[1, 0] * p.X + a[1, 1] * p.Y + a[1, 2] * p.Z + a[1, 3],
            a[2, 0] * p.X + a[2, 1] * p.Y + a[2, 2] * p.Z + a[2, 3]);
        public static Vector3d operator *(Matrix3d a, Vector3d v) => new Vector3d(
            a[0, 0] * v.X + a[0, 1] * v.Y + a[0, 2] * v.Z,
            a[1, 0] * v.X + a[1, 1] * v.Y + a[1, 2] * v.Z,
            a[2, 0] * v.X + a[2, 1] * v.Y + a[2, 2] * v.Z);
    }

    public partial struct Tolerance
    {
        /// <summary>
        /// The equalVector argument is dropped, and no EqualVector property exists. AutoCAD's
        /// Tolerance keeps both values.
        /// </summary>
        public Tolerance(double equalVector, double equalPoint) { EqualPoint = equalPoint; }
        public double EqualPoint { get; }
        public static Tolerance Global => new Tolerance(1e-12, 1e-10);
    }
}
