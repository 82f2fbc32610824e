// Plays AutoCAD's part for the plug-in: loads Program.dll from this folder as NETLOAD would, calls
// Initialize, runs the [CommandMethod] named on each line of standard input (their prompts read the
// lines that follow), and at the end of input prints each entity of the current space and its XData.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

Assembly plugin = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "Program.dll"));
Type[] types = plugin.GetTypes();
Type entry = types.First(t => typeof(IExtensionApplication).IsAssignableFrom(t));
((IExtensionApplication) Activator.CreateInstance(entry)).Initialize();
var commands = types.SelectMany(t => t.GetMethods())
    .Where(m => m.GetCustomAttribute<CommandMethodAttribute>() != null)
    .ToDictionary(m => m.GetCustomAttribute<CommandMethodAttribute>().GlobalName, StringComparer.OrdinalIgnoreCase);

string name;
while ((name = Console.ReadLine()) != null)
{
    if (name.Trim() == "") continue;
    if (commands.TryGetValue(name.Trim(), out MethodInfo command))
        command.Invoke(command.IsStatic ? null : Activator.CreateInstance(command.DeclaringType), null);
    else
        Console.WriteLine("Unknown command");
}

Console.WriteLine();
Database db = Application.DocumentManager.MdiActiveDocument.Database;
using (Transaction tr = db.TransactionManager.StartTransaction())
{
    foreach (ObjectId id in (BlockTableRecord) tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead))
    {
        Line line = (Line) tr.GetObject(id, OpenMode.ForRead);
        Console.WriteLine("LINE " + line.StartPoint + " " + line.EndPoint);
        foreach (TypedValue value in line.XData.AsArray())
            Console.WriteLine("  " + value.TypeCode + " " + value.Value);
    }
}
