// Stands in for AutoCAD's API: the command line, writing each prompt to standard output and reading
// the answer from standard input. An answer that can't be read is asked again; an empty line or the
// end of input cancels.
using System;
using System.Globalization;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// This stub has only OK and Cancel, and an empty answer or end of input gives Cancel;
    /// AutoCAD's PromptStatus also has None, Error, Keyword and other members.
    /// </summary>
    public enum PromptStatus { OK, Cancel }

    public class PromptResult
    {
        public PromptStatus Status { get; internal set; }
        public string StringResult { get; internal set; }
    }

    public class PromptPointResult : PromptResult
    {
        public Point3d Value { get; internal set; }
    }

    public class PromptIntegerResult : PromptResult
    {
        public int Value { get; internal set; }
    }

    public class Editor
    {
        public void WriteMessage(string message) => Console.Write(message);

        public PromptResult GetString(string message) => Ask(message, new PromptResult(), (text, result) => true);

        public PromptIntegerResult GetInteger(string message) => Ask(message, new PromptIntegerResult(), (text, result) =>
        {
            bool read = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value);
            result.Value = value;
            return read;
        });

        /// <summary>Reads x,y or x,y,z.</summary>
        public PromptPointResult GetPoint(string message) => Ask(message, new PromptPointResult(), (text, result) =>
        {
            string[] parts = text.Split(',');
            double[] xyz = new double[3];
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts.Length > 3 || !double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out xyz[i])) return false;
            }
            result.Value = new Point3d(xyz[0], xyz[1], xyz[2]);
            return parts.Length > 1;
        });

        T Ask<T>(string message, T result, Func<string, T, bool> read) where T : PromptResult
        {
            while (true)
            {
                Console.Write(message);
                string text = Console.In.ReadLine()?.Trim();
                result.StringResult = text;
                result.Status = string.IsNullOrEmpty(text) ? PromptStatus.Cancel : PromptStatus.OK;
                if (result.Status == PromptStatus.Cancel || read(text, result)) return result;
                WriteMessage("\nInvalid input.");
            }
        }
    }
}
