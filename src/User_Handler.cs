using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace User_Functions
{
    /// <summary>
    /// Prompts on the active document's command line. Each Try method returns false when the user
    /// cancels.
    /// </summary>
    public static class User_Handler
    {
        static Editor Editor
        {
            get { return Application.DocumentManager.MdiActiveDocument.Editor; }
        }

        public static void WriteLine(string message)
        {
            Editor.WriteMessage("\n" + message);
        }

        /// <summary>
        /// The answer may hold spaces. A blank answer is an empty string.
        /// </summary>
        public static bool TryGetString(string message, out string result)
        {
            PromptResult prompt = Editor.GetString(new PromptStringOptions(message) { AllowSpaces = true });
            result = prompt.StringResult;
            return prompt.Status == PromptStatus.OK;
        }

        /// <summary>
        /// Accepts only an entity of the given type.
        /// </summary>
        public static bool TryGetEntity(string message, Type type, out ObjectId id)
        {
            PromptEntityOptions options = new PromptEntityOptions(message);
            options.SetRejectMessage(string.Format("\nPlease select a {0}.", type.Name));
            options.AddAllowedClass(type, false);
            PromptEntityResult prompt = Editor.GetEntity(options);
            id = prompt.ObjectId;
            return prompt.Status == PromptStatus.OK;
        }

        public static bool TrySelectEntities(string message, out ObjectId[] ids)
        {
            PromptSelectionResult prompt = Editor.GetSelection(new PromptSelectionOptions { MessageForAdding = message });
            ids = prompt.Status == PromptStatus.OK ? prompt.Value.GetObjectIds() : null;
            return prompt.Status == PromptStatus.OK;
        }

        /// <summary>
        /// A blank answer gives the options' default value.
        /// </summary>
        public static bool TryGetDouble(PromptDoubleOptions options, out double? value)
        {
            PromptDoubleResult prompt = Editor.GetDouble(options);
            value = prompt.Status == PromptStatus.OK ? prompt.Value : (double?)null;
            return prompt.Status == PromptStatus.OK;
        }
    }
}
