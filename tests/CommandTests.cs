/*
 * The tests run each command through the same stub console and shared drawing that the host uses.
 * They feed the answers as text and then check what was printed and which lines were appended. The
 * XData is compared group by group through XDataTests.Groups.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Plus;
using Xunit;

// The commands share the console and the drawing, so no tests run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CommandTests
{
    /// <summary>
    /// The four vertical edges at x 0, 200, 800 and 1000, each running from y 0 to 1000, given as
    /// eight point answers.
    /// </summary>
    const string Segments = "0,0\n0,1000\n200,0\n200,1000\n800,0\n800,1000\n1000,0\n1000,1000\n";

    /// <summary>
    /// Runs the command as the host does, its prompts answered from answers; gives what it printed
    /// and the lines it appended.
    /// </summary>
    static (string Output, Line[] Added) Run(string command, string answers)
    {
        // The drawing lives in a static document and keeps growing across tests, so only the
        // entities past this count belong to this run.
        int before = Entities().Length;
        var output = new StringWriter();
        // The stub editor reads Console.In and writes to Console.Out, so swapping both feeds the
        // prompts and captures every message.
        Console.SetIn(new StringReader(answers));
        Console.SetOut(output);
        var plugin = new Plugin();
        plugin.Initialize();
        // The lookup matches GlobalName exactly and case-sensitively, unlike the host's
        // case-insensitive dictionary.
        typeof(Plugin).GetMethods().Single(m => m.GetCustomAttribute<CommandMethodAttribute>()?.GlobalName == command)
            .Invoke(plugin, null);
        return (output.ToString(), Entities().Skip(before).ToArray());
    }

    static Line[] Entities()
    {
        Database db = Application.DocumentManager.MdiActiveDocument.Database;
        using (Transaction tr = db.TransactionManager.StartTransaction())
        {
            var space = (BlockTableRecord) tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
            // Every entity is cast to Line, which holds because both commands append only lines.
            return space.Select(id => (Line) tr.GetObject(id, OpenMode.ForRead)).ToArray();
        }
    }

    [Fact]
    public void AnnotatedLineAppendsTheLineWithItsXData()
    {
        // The answers follow the prompt order: start, end, length, bar code, label.
        Line line = Run("ANNOTATEDLINE", "0,0\n1000,0\n7\nC12,10f200\nA1\n").Added.Single();
        Assert.Equal("(0,0,0) (1000,0,0)", line.StartPoint + " " + line.EndPoint);
        Assert.Equal(new[] { "1001 MM_MANHOLECOVERPLUS_CENTERLINE", "1070 11", "1000 4C12/3C10", "1000 MH200", "1000 A1",
            "1010 (0,0,0)", "1010 (0,0,0)", "1010 (200,200,200)", "1040 0.5" }, XDataTests.Groups(line.XData));
    }

    [Fact]
    public void SegmentXDataAppendsTheCutWithItsCrossing()
    {
        Line line = Run("SEGMENTXDATA", "C12,10f200\n3\nK1\n" + Segments + "500,300\n500,700\n50\n").Added.Single();
        Assert.Equal("(500,300,0) (500,700,0)", line.StartPoint + " " + line.EndPoint);
        Assert.Equal(new[] { "1001 MM_MANHOLECOVERPLUS_AGGREGATING", "1070 11",
            "1000 3C12/C10" + TnSvTUSp4aGgKx9lm6.StringLookup.oEDBmTsRCN(1822) + "200", "1000 K1",
            "1010 (0,0,0)", "1010 (0,0,0)", "1010 (200,200,200)", "1000 0", "1000 0", "1011 (200,300,0)",
            "1010 (600,0,0)", "1010 (0,-1,200)", "1010 (0,-1,200)", "1010 (0,400,50)" }, XDataTests.Groups(line.XData));
    }

    [Fact]
    public void RefusedInputAddsNothing()
    {
        // The cut runs from (500,300) to (900,300); the builder returns null for it, so the
        // command prints its message.
        var parallel = Run("SEGMENTXDATA", "C12,10f200\n3\nK1\n" + Segments + "500,300\n900,300\n50\n");
        Assert.Contains("no single crossing", parallel.Output);
        Assert.Empty(parallel.Added);
        // ANNOTATEDLINE reaches the bar code after two points and a length, while SEGMENTXDATA
        // asks for it first; in both cases "hello" is refused.
        foreach (var unread in new[] { Run("ANNOTATEDLINE", "0,0\n1000,0\n7\nhello\nA1\n"), Run("SEGMENTXDATA", "hello\n") })
        {
            Assert.Contains("can't be read", unread.Output);
            Assert.Empty(unread.Added);
        }
        // Only the start point is given, so end of input cancels the end-point prompt and the
        // command returns before adding anything.
        Assert.Empty(Run("ANNOTATEDLINE", "0,0\n").Added);
    }
}
