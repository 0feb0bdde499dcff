/*
 * Turns one typed CB command into an action. A blank line repeats the last successful insertion
 * clause, and any other text is compiled by the clause compiler that each instance builds once.
 * The clause name picks standard or inclined insertion, which both ask for a host block and print
 * its connector info, or it stores a block folder in the user settings. previousClause is the only
 * state kept between calls, so repeating a clause only works when the same instance handles the
 * whole session.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Compiler_Functions;
using System;
using User_Functions;

namespace CB_Tool
{
    class Command_Execution
    {
        /// <summary>
        /// Built in the constructor through Compiler_Setup, which registers the standard, inclined
        /// and set-path rules.
        /// </summary>
        ClauseCompiler compiler;
        /// <summary>
        /// Set only after a standard or inclined clause succeeds, and set-path never replaces it. A
        /// blank line after set-path therefore repeats the earlier insertion.
        /// </summary>
        Clause previousClause=null;
        ObjectId previousElement = ObjectId.Null;
        string errorMessage = null;

        public Command_Execution()
        {
            compiler = Compiler_Setup.CreateCompiler();
        }

        internal void executeCommand(String command)
        {
            string message = "";
            Clause clause;

            // A blank command when there is no previous clause is not handled here; it falls
            // through to CompileString.
            if(string.IsNullOrWhiteSpace(command) && previousClause != null)
            {
                
                clause = previousClause;
            }
            else if (compiler.CompileString(command, out message))
            {
                // The parsed clause with arguments is in compiler.GetClauses()[0].
                clause = compiler.GetClauses()[0];
            }
            else
            {
                User_Handler.WriteLine(message);
                return;
            }

            ObjectId id = ObjectId.Null;

            // Names are compared case-insensitively, so "STANDARD" matches "standard". A clause
            // with any other name does nothing here.
            if (clause.Name.Equals("standard",StringComparison.InvariantCultureIgnoreCase))
            {
                if (tryStandardInsertion(clause,out id))
                {
                    previousClause = clause;
                }
                else
                {
                    User_Handler.WriteLine(message);
                }
            }
            else if (clause.Name.Equals("inclined",StringComparison.InvariantCultureIgnoreCase))
            {
                if (tryInclinedInsertion(clause, out id))
                {
                    previousClause = clause;
                }
                else
                {
                    User_Handler.WriteLine(message);
                }
            }
            else if (clause.Name.Equals("set-path",StringComparison.InvariantCultureIgnoreCase))
            {
                if(!trySetBlockpath(clause))
                {
                    User_Handler.WriteLine(message);
                }
            }

        }

        bool tryStandardInsertion(Clause clause,out ObjectId id)
        {
            id = ObjectId.Null;
            // The prompt only accepts block references. A failed prompt or a null id leads to
            // false.
            bool hasElement = User_Handler.TryGetEntity("Please Select Host Element : ", typeof(BlockReference), out ObjectId hostElement);

            if (hasElement && hostElement != ObjectId.Null)
            {
                // Success means the host has at least one connector, and its connector list is
                // printed.
                if (Block_Analyser.TryParseCBInfo(hostElement, out CB_Info info))
                {
                    User_Handler.WriteLine(info.ToString());
                    return true;
                }
            }

            return false;

        }
        bool tryInclinedInsertion(Clause clause,out ObjectId id)
        {
            // Inclined clauses go through the same host selection and connector printout as
            // standard ones.
            return tryStandardInsertion(clause, out id);
        }

        /// <summary>
        /// Stores the clause's folder as the block library path, which lasts to the next run.
        /// </summary>
        bool trySetBlockpath(Clause clause)
        {
            // Values[1] is taken as the folder. The set-path rule's first token is the word "path"
            // and its second token is a free string.
            CB_Tool.Properties.Settings.Default.BlockPath = (string)clause.Values[1];
            // Support_Logics reads BlockPath each time it is constructed, so the next CBS run
            // picks up the new folder.
            CB_Tool.Properties.Settings.Default.Save();
            return true;
        }

    }
}
