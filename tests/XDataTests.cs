/*
 * The tests build the XData directly, without any command or prompt, and compare its groups as
 * text.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using LineAnnotation;
using SegmentDimensioning;
using Xunit;

public class XDataTests
{
    /// <summary>Each group as "code value", points rounded to six places.</summary>
    internal static string[] Groups(ResultBuffer buffer) => buffer.AsArray()
        .Select(v => v.TypeCode + " " + (v.Value is Point3d p ? new Point3d(Near(p.X), Near(p.Y), Near(p.Z)) : v.Value))
        .ToArray();

    /// <summary>
    /// Adding 0.0 turns a rounded -0 into 0, so no "-0" appears in the expected strings.
    /// </summary>
    static double Near(double value) => Math.Round(value, 6) + 0.0;

    /// <summary>
    /// The length of 7 is split 4/3 only when the two diameters differ, and a length of 1 gives
    /// only the start bar.
    /// </summary>
    [Theory]
    [InlineData("C12,10f200", 7, "4C12/3C10")]
    [InlineData("C12f200", 7, "7C12")]
    [InlineData("C12,10f200", 1, "1C12")]
    public void AnnotatedLineSplitsTheLengthOnlyForADistinctEnd(string code, int length, string text)
    {
        Line line = new AnnotatedLine(new Point2d(0, 0), new Point2d(1000, 0), length, code, "A1").CreateLine();
        Assert.Equal("1000 " + text, Groups(line.XData)[2]);
    }

    [Fact]
    public void CrossingOfAnOffAxisCutKeepsTheHeightSign()
    {
        Func<double, LineSegment2d> edge = x => new LineSegment2d(new Point2d(x, 0), new Point2d(x, 1000));
        ResultBuffer xdata = new SegmentXDataBuilder("C12f200", 3, "K1").BuildCrossingXData(
            edge(0), edge(200), edge(800), edge(1000), new Point2d(500, 300), new Point2d(900, 700), 50);
        string[] groups = Groups(xdata);
        Assert.Equal("1000 3C12" + TnSvTUSp4aGgKx9lm6.StringLookup.oEDBmTsRCN(1828) + "200", groups[2]);
        // The cut from (500,300) to (900,700) has length sqrt(400² + 400²) = 565.685425, and the
        // last group carries it negated.
        Assert.Equal(new[] { "1011 (200,600,0)", "1010 (600,-600,0)", "1010 (0.707107,-0.707107,200)",
            "1010 (0.707107,-0.707107,200)", "1010 (0,-565.685425,50)" }, groups.Skip(9));
    }
}
