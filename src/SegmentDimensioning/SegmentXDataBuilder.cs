/*
 * Turns a segment from pnt1 to pnt3 crossing two reference lines into extended data.
 * BuildCrossingXData formats a text from the mark count and Duration, intersects a line through
 * pnt1 with the lines carrying line2 and line3, measures how far line1 and line4 lie from them,
 * and expresses directions and offsets in a frame rotated about the first intersection.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Plus;
using Timing;
namespace SegmentDimensioning
{
    class SegmentXDataBuilder
    {
        Duration code;
        int marks;
        string mark = "";
        int thickness1 = 200;
        int thickness2 = 200;
        int thickness3 = 200;
        double rate = 0.5;

        internal SegmentXDataBuilder(Duration _code,   int _marks, string _mark)
        {
            this.code = _code;
            marks = _marks;
           
            mark = _mark;
        }

        internal string Label{
            get { return mark;}
            set { mark = value.Trim(); }
        }

        internal int ExtentX{
            get { return thickness1; }
            set { thickness1 = Math.Abs(value); }
        }
        internal int ExtentY{
            get { return thickness2; }
            set { thickness2 = Math.Abs(value); }
        }
        internal int ExtentZ{
            get { return thickness3; }
            set { thickness3 = Math.Abs(value); }
        }
        internal double Scale{
            get { return rate; }
            set
            {
                if (value < 0) value = 0;
                if (value > 1) value = 1;
                rate = value;
            }
        }
        internal ResultBuffer BuildCrossingXData(
            LineSegment2d line1, LineSegment2d line2, 
            LineSegment2d line3, LineSegment2d line4,
            Point2d pnt1, Point2d pnt3, int height)
        {
            string str = "";
            // The distinct-end branch adds a slash and code[1]; both end with a looked-up string
            // and code.GetScale().
            if (code.HasDistinctEnd()){
                str = marks.ToString() + code[0].ToString()+
                    "/"+
                    code[1].ToString()+
                    TnSvTUSp4aGgKx9lm6.StringLookup.oEDBmTsRCN(1822)+
                    code.GetScale().ToString();
            }
            else{
                str = marks.ToString() + code[0].ToString() +
                    TnSvTUSp4aGgKx9lm6.StringLookup.oEDBmTsRCN(1828) +
                    code.GetScale().ToString();
            }
            Line2d line5 = new Line2d(line2.StartPoint, line2.EndPoint);
            Line2d line6 = new Line2d(line3.StartPoint, line3.EndPoint);
            // p is -1 when pnt1 and pnt3 differ by under one unit in X, flipping the sign of their
            // rotated Y difference in the last point.
            int p = Math.Abs(pnt1.X - pnt3.X) < 1 ? -1 : 1;
            // Absolute projection of line1's start, taken from line2's start, onto line5's
            // direction; the int cast truncates, so 12.9 becomes 12. distance2 measures line4
            // against line3 likewise.
            int distance1 = (int)Math.Abs(
                line5.Direction.Extend().DotProduct(line1.StartPoint - line2.StartPoint));
            int distance2 = (int)Math.Abs(
                line6.Direction.Extend().DotProduct(line4.StartPoint - line3.StartPoint));
            Vector2d vec = pnt3 - pnt1;

            Vector2d vec1 = vec.GetNormal().Extend();
            double angle = vec1.Angle;
            Line2d line21 = new Line2d(pnt1, -vec1);
            Point2d[] pnts1 = line21.IntersectWith(line5);
            Point2d[] pnts2 = line21.IntersectWith(line6);
            // Anything but exactly one intersection with each line, as with parallel lines,
            // returns null, so callers must check for null.
            if (pnts1 == null || pnts1.Length !=1 || pnts2 == null || pnts2.Length !=1){
                return null;
            }
            Point2d pnt11 = pnts1[0];
            Point2d pnt31 = pnts2[0];

            // Rotating by minus vec1's angle about pnt11 turns vec1 onto the positive X axis;
            // pnt11 stays fixed, so pnt1.Y - pnt11.Y below is measured across that axis.
            Matrix2d mat = Matrix2d.Rotation(-angle, pnt11);
            Vector2d v1 = line5.Direction.TransformBy(mat);
            Vector2d v2 = line6.Direction.TransformBy(mat);

            pnt1 = pnt1.TransformBy(mat);
            pnt3 = pnt3.TransformBy(mat);



            ResultBuffer resBuf = new ResultBuffer();
            resBuf.Add(new TypedValue(1001, "MM_MANHOLECOVERPLUS_AGGREGATING"));
            resBuf.Add(new TypedValue(1070, 11));
            resBuf.Add(new TypedValue(1000, str));
            resBuf.Add(new TypedValue(1000, Label));
            resBuf.Add(new TypedValue(1010, new Point3d(0, 0, 0)));
            resBuf.Add(new TypedValue(1010, new Point3d(0, 0, 0)));
            resBuf.Add(new TypedValue(1010, new Point3d(thickness1, thickness2, thickness3)));
            resBuf.Add(new TypedValue(1000, "0"));
            resBuf.Add(new TypedValue(1000, "0"));
            // Group 1011 stores pnt11 as a world position; the next point is pnt31 relative to it,
            // unrotated.
            resBuf.Add(new TypedValue(1011, pnt11.Convert2dTo3d()));
            resBuf.Add(new TypedValue(1010, new Point3d(pnt31.X - pnt11.X, pnt31.Y - pnt11.Y, 0)));
            // Each rotated direction is paired with its truncated distance in Z.
            resBuf.Add(new TypedValue(1010, new Point3d(v1.X, v1.Y, distance1)));
            resBuf.Add(new TypedValue(1010, new Point3d(v2.X, v2.Y, distance2)));
            resBuf.Add(new TypedValue(1010, new Point3d(pnt1.Y - pnt11.Y, (pnt3.Y-pnt1.Y)*p, height)));

            return resBuf;

        }

        
   


    }
}
