// Stand-in for the host's API (Autodesk.AutoCAD.EditorInput): the command line. Prompts and messages
// go to standard output, answers come from standard input, one line each; "*Cancel*" or the end of
// input is the Esc key. Entities are picked by typing their handles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { OK, Cancel, Error }

    public class PromptOptions
    {
        public PromptOptions(string message) { Message = message; }

        public string Message { get; set; }
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }

        public bool AllowSpaces { get; set; }
    }

    public class PromptDoubleOptions : PromptOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }

        public double DefaultValue { get; set; }
    }

    public class PromptEntityOptions : PromptOptions
    {
        internal string RejectMessage;
        internal readonly List<Type> AllowedClasses = new List<Type>();

        public PromptEntityOptions(string message) : base(message) { }

        public void SetRejectMessage(string message) { RejectMessage = message; }

        /// <summary>
        /// exactMatch is ignored, so subclasses of the type are always accepted, whereas in AutoCAD
        /// true allows only that exact class.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) { AllowedClasses.Add(type); }
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }
    }

    public class PromptResult
    {
        public PromptStatus Status { get; internal set; }
        public string StringResult { get; internal set; }
    }

    public class PromptDoubleResult : PromptResult
    {
        public double Value { get; internal set; }
    }

    public class PromptEntityResult : PromptResult
    {
        public ObjectId ObjectId { get; internal set; }
    }

    public class PromptSelectionResult : PromptResult
    {
        public SelectionSet Value { get; internal set; }
    }

    public class SelectionSet
    {
        readonly ObjectId[] ids;

        internal SelectionSet(ObjectId[] ids) { this.ids = ids; }

        public ObjectId[] GetObjectIds() { return ids; }
    }

    public class Editor
    {
        readonly Database database;

        internal Editor(Database database) { this.database = database; }

        public void WriteMessage(string message) { Console.Write(message); }

        public PromptResult GetString(PromptStringOptions options)
        {
            string answer = Ask(options.Message);
            if (answer != null && !options.AllowSpaces)
                answer = answer.Split(' ')[0];
            return new PromptResult { Status = answer == null ? PromptStatus.Cancel : PromptStatus.OK, StringResult = answer };
        }

        /// <summary>A blank answer takes the default; anything but a number asks again.</summary>
        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            while (true)
            {
                string answer = Ask(options.Message);
                if (answer == null)
                    return new PromptDoubleResult { Status = PromptStatus.Cancel };
                // The default is taken whenever the answer is blank, whereas AutoCAD uses
                // DefaultValue only when UseDefaultValue is set.
                if (answer.Trim() == "")
                    return new PromptDoubleResult { Value = options.DefaultValue };
                if (double.TryParse(answer, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                    return new PromptDoubleResult { Value = value };
                WriteMessage("\nRequires numeric value.");
            }
        }

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string answer = Ask(options.Message);
                if (answer == null)
                    return new PromptEntityResult { Status = PromptStatus.Cancel };
                DBObject picked = database.Find(answer.Trim());
                if (picked is Entity && (options.AllowedClasses.Count == 0 || options.AllowedClasses.Any(type => type.IsInstanceOfType(picked))))
                    return new PromptEntityResult { ObjectId = picked.ObjectId };
                WriteMessage(picked is Entity ? options.RejectMessage : "\n*Invalid selection*");
            }
        }

        /// <summary>The answer holds handles, space separated; a blank one selects nothing.</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            while (true)
            {
                string answer = Ask(options.MessageForAdding);
                if (answer == null)
                    return new PromptSelectionResult { Status = PromptStatus.Cancel };
                DBObject[] picked = answer.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(database.Find).ToArray();
                if (picked.Length == 0)
                    return new PromptSelectionResult { Status = PromptStatus.Error };
                if (picked.All(obj => obj is Entity))
                    return new PromptSelectionResult { Value = new SelectionSet(picked.Select(obj => obj.ObjectId).ToArray()) };
                WriteMessage("\n*Invalid selection*");
            }
        }

        /// <summary>The typed line, or null for Esc. Piped answers are echoed so the output reads as a session.</summary>
        string Ask(string message)
        {
            WriteMessage(message);
            string answer = Console.ReadLine();
            if (Console.IsInputRedirected)
                Console.WriteLine(answer);
            return answer == "*Cancel*" ? null : answer;
        }
    }
}
