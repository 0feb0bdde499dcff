using Compiler_Functions;
using System;

namespace CB_Tool
{
    static class Compiler_Setup_Rules
    {
        // This function defines the rules.
        // Basic syntax is:
        //  compiler.AddClauseRule(new ClauseRule("clause-name").AddTokenRule(new TokenRule(typeof- type, predicate => rule)));
        // where "clause-name" is the name of the command, type is the C# type of the token - int, double, string etc.,
        // and predicate is a lambda-type expression ( predicate => rule ) that returns true if the token is accepted.

        internal static void AddRulesToCompiler(ClauseCompiler compiler)
        {
            // Add your rules here with compiler.AddClauseRule(...) calls.
            compiler.AddClauseRule(new ClauseRule("standard").AddTokenRule(new TokenRule(typeof(int), null)));
            // Three tokens: an int, then a sign string that must be + or -, then another int.
            compiler.AddClauseRule(new ClauseRule("inclined").AddTokenRule(new TokenRule(typeof(int), null)).AddTokenRule(new TokenRule(typeof(string), x => x=="+" || x=="-")).AddTokenRule(new TokenRule(typeof(int), null)));
            // Expects the literal word path, in any case, followed by any string.
            compiler.AddClauseRule(new ClauseRule("set-path").AddTokenRule(new TokenRule(typeof(string),x=>string.Equals( x, "path", StringComparison.CurrentCultureIgnoreCase ))).AddTokenRule(new TokenRule(typeof(string), null)));
        }
    }
}
