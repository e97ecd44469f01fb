// Stand-in for AutoCAD's Point2d.GetDistanceTo: the distance between two points in the plane.
namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Point2d
    {
        public double GetDistanceTo(Point2d point) => DistanceTo(point);
    }
}
