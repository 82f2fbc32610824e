/*
 * Two commands that ask their questions in a fixed order, build a Line that carries XData and
 * append it to the current space; Initialize only registers the assembly resolver. ANNOTATEDLINE
 * passes two points, a length, a bar code and a label to AnnotatedLine; SEGMENTXDATA passes a bar
 * code, a number, a label, four segments, the two ends of the cut and a height to
 * SegmentXDataBuilder. Each Ask helper returns false when its prompt ends other than OK, and the
 * command then returns with nothing added. Append writes the result in one committed transaction.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AssemblyResolution;
using LineAnnotation;
using SegmentDimensioning;
using Timing;

namespace Plus
{
    /// <summary>
    /// The class that AutoCAD loads: it registers the assembly resolver and holds the commands.
    /// </summary>
    public class Plugin : IExtensionApplication
    {
        public void Initialize()
        {
            // This runs from Initialize, so the handler is in place before any command is invoked.
            AssemblyResolver.RegisterResolveHandler();
        }

        public void Terminate()
        {
        }

        [CommandMethod("ANNOTATEDLINE")]
        public void AnnotatedLineCommand()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Point2d start, end;
            int length;
            Duration code;
            string label;
            // The || chain short-circuits, so the first refused prompt stops the ones after it;
            // the order of the calls is the order in which answers are read.
            if (!AskPoint(ed, "\nStart point: ", out start) || !AskPoint(ed, "\nEnd point: ", out end) ||
                !AskInteger(ed, "\nLength: ", out length) || !AskCode(ed, out code) || !AskString(ed, "\nLabel: ", out label))
                return;
            Append(new AnnotatedLine(start, end, length, code, label).CreateLine());
        }

        [CommandMethod("SEGMENTXDATA")]
        public void SegmentXDataCommand()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Duration code;
            int marks, height;
            string label;
            LineSegment2d[] segments = new LineSegment2d[4];
            Point2d first, second;
            if (!AskCode(ed, out code) || !AskInteger(ed, "\nNumber: ", out marks) || !AskString(ed, "\nLabel: ", out label))
                return;
            // Each segment asks for its start and then its end, so the four segments take eight
            // point answers between the label and the first point of the cut.
            for (int i = 0; i < 4; i++)
            {
                Point2d from, to;
                if (!AskPoint(ed, "\nSegment " + (i + 1) + " start point: ", out from) ||
                    !AskPoint(ed, "\nSegment " + (i + 1) + " end point: ", out to))
                    return;
                segments[i] = new LineSegment2d(from, to);
            }
            if (!AskPoint(ed, "\nFirst point: ", out first) || !AskPoint(ed, "\nSecond point: ", out second) ||
                !AskInteger(ed, "\nHeight: ", out height))
                return;
            ResultBuffer xdata = new SegmentXDataBuilder(code, marks, label).BuildCrossingXData(
                segments[0], segments[1], segments[2], segments[3], first, second, height);
            // The builder returns null when it finds no single crossing; the command reports this
            // and adds nothing.
            if (xdata == null)
            {
                ed.WriteMessage("\nThe points give no single crossing.\n");
                return;
            }
            // The Z of both ends is 0, and the XData must be set before Append, which reads the
            // application name from it.
            Line line = new Line(first.Convert2dTo3d(), second.Convert2dTo3d());
            line.XData = xdata;
            Append(line);
        }

        /// <summary>
        /// In one transaction, registers the application that the XData's 1001 group names when the
        /// drawing lacks it, and appends the entity to the current space.
        /// </summary>
        static void Append(Entity entity)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The first group must be the application name as a string, so the entity needs
                // its XData already set when it reaches here.
                string app = (string) entity.XData.AsArray()[0].Value;
                RegAppTable regApps = (RegAppTable) tr.GetObject(db.RegAppTableId, OpenMode.ForWrite);
                // The Has check means a second run of either command reuses the record that the
                // first run registered.
                if (!regApps.Has(app))
                {
                    RegAppTableRecord record = new RegAppTableRecord();
                    record.Name = app;
                    regApps.Add(record);
                    tr.AddNewlyCreatedDBObject(record, true);
                }
                BlockTableRecord space = (BlockTableRecord) tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                space.AppendEntity(entity);
                tr.AddNewlyCreatedDBObject(entity, true);
                // Without Commit the transaction ends aborted when it is disposed, and neither the
                // record nor the entity is kept.
                tr.Commit();
            }
        }

        static bool AskPoint(Editor ed, string message, out Point2d point)
        {
            PromptPointResult result = ed.GetPoint(message);
            // The point is filled even when the prompt fails, and its Z is dropped, so callers
            // must check the returned bool first.
            point = new Point2d(result.Value.X, result.Value.Y);
            return result.Status == PromptStatus.OK;
        }

        static bool AskInteger(Editor ed, string message, out int value)
        {
            PromptIntegerResult result = ed.GetInteger(message);
            value = result.Value;
            return result.Status == PromptStatus.OK;
        }

        static bool AskString(Editor ed, string message, out string value)
        {
            PromptResult result = ed.GetString(message);
            value = result.StringResult;
            return result.Status == PromptStatus.OK;
        }

        /// <summary>
        /// Asks for a bar code such as C12,10f200; one that can't be read is reported and refused.
        /// </summary>
        static bool AskCode(Editor ed, out Duration code)
        {
            string text;
            Duration? read = null;
            if (AskString(ed, "\nBar code: ", out text))
            {
                // TryParse leaves text unchanged here because consuming was not asked for.
                read = Duration.TryParse(ref text);
                if (read == null) ed.WriteMessage("\nThe bar code can't be read.\n");
            }
            // On a cancelled prompt no message is written; either way the caller receives
            // default(Duration) and false.
            code = read ?? default(Duration);
            return read != null;
        }
    }
}
