/*
 * Builds an unbounded-free database Line between two 2D points and attaches extended data built
 * from a length, values read from a Duration, a label, three extents and a scale. CreateLine reads
 * the fields at call time, so properties must be set before it runs.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Plus;
using Timing;

namespace LineAnnotation
{
    class AnnotatedLine
    {
        Point2d pnt1;
        Point2d pnt2;

        Duration code;
        int totlen;
        string mark = "";
        int thickness1 = 200;
        int thickness2 = 200;
        int thickness3 = 200;
        double rate = 0.5;

        internal AnnotatedLine(Point2d pnt1, Point2d pnt2,
            int _totlen, Duration _code, string _mark){
            this.pnt1 = pnt1;
            this.pnt2 = pnt2;
            // A negative length is stored as positive, so -7 becomes 7.
            this.totlen = Math.Abs(_totlen);
            this.code = _code;
            mark = _mark;

        }
        internal Point2d StartPoint{
            get { return pnt1; }
            set { pnt1 = value; }
        }
        internal Point2d EndPoint{
            get { return pnt2; }
            set { pnt2 = value; }
        }
        internal string Label{
            get { return mark; }
            // Trim runs on the value, so assigning null throws NullReferenceException; the
            // constructor stores its mark untrimmed.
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
            // Clamps into 0 to 1, so 1.5 is stored as 1 and -0.2 as 0.
            set { if (value < 0) value = 0;
                if (value > 1) value = 1;
                rate = value; }
        }

        internal Line CreateLine(){
            Line ln = new Line(pnt1.Convert2dTo3d(), pnt2.Convert2dTo3d());
            ln.SetDatabaseDefaults();
            ln.XData = CreateExtData();
           

            return ln;

        }

        ResultBuffer CreateExtData(){

            string str = "";
            // A distinct end with a length above 1 splits the length, larger half first: 7 gives
            // totlen1 3 and totlen2 4, so the text is 4, code[0], a slash, 3, code[1]. Lengths 0
            // and 1 take the else branch.
            if (code.HasDistinctEnd() && totlen > 1){
                int totlen1 = totlen / 2;
                int totlen2 = totlen - totlen1;
                str = totlen2.ToString()+code[0].ToString()+
                    "/"+
                    totlen1.ToString()+
                    code[1].ToString();
                
            }
            else{
                // Integer plus string concatenates, so 7 gives "7" followed by code[0].
                str = totlen + code[0].ToString();
            }
            ResultBuffer resBuf = new ResultBuffer();
            // Group 1001 names the application and must lead; 1070 is a 16-bit integer, 1000 a
            // string, 1010 a point and 1040 a real.
            resBuf.Add(new TypedValue(1001, "MM_MANHOLECOVERPLUS_CENTERLINE"));
            resBuf.Add(new TypedValue(1070, 11));
            resBuf.Add(new TypedValue(1000, str));
            resBuf.Add(new TypedValue(1000, "MH" + code.GetScale().ToString()));

            resBuf.Add(new TypedValue(1000, Label));
            resBuf.Add(new TypedValue(1010, new Point3d(0,0,0)));
            resBuf.Add(new TypedValue(1010, new Point3d(0, 0, 0)));
  
            // The three extents travel as the X, Y and Z of one point.
            resBuf.Add(new TypedValue(1010, new Point3d(thickness1,thickness2,
                thickness3)));
            resBuf.Add(new TypedValue(1040, Scale));
           
            return resBuf;
  

        }





    }
}
