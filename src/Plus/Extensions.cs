using Autodesk.AutoCAD.Geometry;

namespace Plus
{
    internal static class Extensions
    {
        /// <summary>
        /// The same point at Z 0.
        /// </summary>
        internal static Point3d Convert2dTo3d(this Point2d point) => new Point3d(point.X, point.Y, 0);

        /// <summary>
        /// The vector turned a quarter turn counter-clockwise: the perpendicular of a direction.
        /// </summary>
        internal static Vector2d Extend(this Vector2d vector) => new Vector2d(-vector.Y, vector.X);
    }
}
