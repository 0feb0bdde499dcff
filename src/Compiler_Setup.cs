using Compiler_Functions;

namespace CB_Tool
{
    static class Compiler_Setup
    {
        /// <summary>
        /// Each call builds a new compiler with the rules from Compiler_Setup_Rules.
        /// Command_Execution keeps one compiler per instance.
        /// </summary>
        internal static ClauseCompiler CreateCompiler()
        {
            // Create the compiler.
            ClauseCompiler compiler = new ClauseCompiler(true);

            // Call main function that defines the rules.
            Compiler_Setup_Rules.AddRulesToCompiler(compiler);

            // Return the newly built compiler.
            return compiler;
        }
    }
}
