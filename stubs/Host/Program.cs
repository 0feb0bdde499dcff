// Stand-in for the CAD host's command line: opens a drawing, makes it the working database and the
// active document, and runs the plug-in's [CommandMethod]s named on standard input.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Database db = new Database(false, true);
            db.ReadDwgFile(args[0], FileShare.Read, true, "");
            HostApplicationServices.WorkingDatabase = db;
            Application.DocumentManager.MdiActiveDocument = new Document(db);
            var commands = typeof(CB_Tool.Commands).Assembly.GetTypes().SelectMany(type => type.GetMethods())
                .Where(method => method.GetCustomAttribute<CommandMethodAttribute>() != null)
                .ToDictionary(method => method.GetCustomAttribute<CommandMethodAttribute>().GlobalName, StringComparer.OrdinalIgnoreCase);

            ListModelSpace(db);
            while (true)
            {
                Console.Write("\nCommand: ");
                string name = Console.ReadLine()?.Trim();
                if (name == null)
                    break;
                if (Console.IsInputRedirected)
                    Console.WriteLine(name);
                // AutoCAD creates one instance of a command's class for each document and reuses
                // it on later calls, but this stub builds a new instance for every command it
                // runs, so instance fields keep nothing between commands.
                if (commands.TryGetValue(name, out MethodInfo command))
                    command.Invoke(Activator.CreateInstance(command.DeclaringType), null);
                else if (name != "")
                    Console.WriteLine("Unknown command \"{0}\".", name);
            }
            Console.WriteLine();
            ListModelSpace(db);
        }

        /// <summary>One line a block reference: handle, block name, insertion point, dynamic properties.</summary>
        static void ListModelSpace(Database db)
        {
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in (BlockTableRecord)transaction.GetObject(db.CurrentSpaceId, OpenMode.ForRead))
                {
                    if (transaction.GetObject(id, OpenMode.ForRead) is BlockReference reference)
                        Console.WriteLine("{0} {1} {2} {3}", reference.Handle, reference.Name, reference.Position,
                            string.Join(" ", reference.DynamicBlockReferencePropertyCollection.Select(property => property.PropertyName + "=" + property.Value)));
                }
                transaction.Commit();
            }
        }
    }
}
