// Stands in for AutoCAD's API: the 2d and 3d geometry that the plug-in calls, doing the real math.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public Point2d TransformBy(Matrix2d matrix) => matrix.Apply(X, Y, 1);
        public static Vector2d operator -(Point2d left, Point2d right) => new Vector2d(left.X - right.X, left.Y - right.Y);
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        /// <summary>The angle from the X axis, counter-clockwise, in [0, 2pi).</summary>
        public double Angle
        {
            get
            {
                double angle = Math.Atan2(Y, X);
                return angle < 0 ? angle + 2 * Math.PI : angle;
            }
        }
        public Vector2d GetNormal()
        {
            double length = Math.Sqrt(X * X + Y * Y);
            return new Vector2d(X / length, Y / length);
        }
        public double DotProduct(Vector2d other) => X * other.X + Y * other.Y;
        public Vector2d TransformBy(Matrix2d matrix)
        {
            Point2d moved = matrix.Apply(X, Y, 0);
            return new Vector2d(moved.X, moved.Y);
        }
        public static Vector2d operator -(Vector2d vector) => new Vector2d(-vector.X, -vector.Y);
    }

    /// <summary>An affine transform: x' = a x + b y + c, y' = d x + e y + f.</summary>
    public struct Matrix2d
    {
        double a, b, c, d, e, f;

        /// <summary>A counter-clockwise rotation by angle about centre.</summary>
        public static Matrix2d Rotation(double angle, Point2d centre)
        {
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            return new Matrix2d
            {
                a = cos, b = -sin, c = centre.X - cos * centre.X + sin * centre.Y,
                d = sin, e = cos, f = centre.Y - sin * centre.X - cos * centre.Y
            };
        }

        /// <summary>w is 1 for a point, which moves, and 0 for a vector, which only turns.</summary>
        internal Point2d Apply(double x, double y, double w) => new Point2d(a * x + b * y + c * w, d * x + e * y + f * w);
    }

    public class LineSegment2d
    {
        public LineSegment2d(Point2d start, Point2d end) { StartPoint = start; EndPoint = end; }
        public Point2d StartPoint { get; }
        public Point2d EndPoint { get; }
    }

    /// <summary>An unbounded line through a point, with a unit direction.</summary>
    public class Line2d
    {
        readonly Point2d origin;

        public Line2d(Point2d point1, Point2d point2) : this(point1, point2 - point1) { }
        public Line2d(Point2d point, Vector2d vector) { origin = point; Direction = vector.GetNormal(); }
        public Vector2d Direction { get; }

        /// <summary>The one crossing point, or null when the lines are parallel.</summary>
        public Point2d[] IntersectWith(Line2d other)
        {
            double cross = Direction.X * other.Direction.Y - Direction.Y * other.Direction.X;
            if (Math.Abs(cross) < 1e-12) return null;
            Vector2d between = other.origin - origin;
            double t = (between.X * other.Direction.Y - between.Y * other.Direction.X) / cross;
            return new[] { new Point2d(origin.X + t * Direction.X, origin.Y + t * Direction.Y) };
        }
    }
}
