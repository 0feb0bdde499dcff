using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Compiler_Functions
{
    /// <summary>
    /// Compiles one line into a clause. Tokens are split at white space; a double-quoted token may
    /// hold spaces. The first token names the rule, the others must fit its token rules.
    /// </summary>
    public class ClauseCompiler
    {
        List<ClauseRule> rules = new List<ClauseRule>();
        List<Clause> clauses = new List<Clause>();
        StringComparison comparison;

        public ClauseCompiler(bool ignoreCase)
        {
            comparison = ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture;
        }

        public void AddClauseRule(ClauseRule rule)
        {
            rules.Add(rule);
        }

        /// <summary>
        /// The clauses of the last line that compiled.
        /// </summary>
        public List<Clause> GetClauses()
        {
            return clauses;
        }

        /// <summary>
        /// Returns false, with the reason in message, when the line is empty, names no rule, has
        /// the wrong number of tokens or a token that its rule refuses.
        /// </summary>
        public bool CompileString(string line, out string message)
        {
            message = "";
            List<string> tokens = Regex.Matches(line, "\"([^\"]*)\"|\\S+").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();
            if (tokens.Count == 0)
            {
                message = "The command is empty.";
                return false;
            }

            ClauseRule rule = rules.FirstOrDefault(r => string.Equals(r.Name, tokens[0], comparison));
            if (rule == null)
            {
                message = string.Format("Unknown command '{0}'. Known commands : {1}", tokens[0], string.Join(", ", rules.Select(r => r.Name)));
                return false;
            }
            if (tokens.Count - 1 != rule.TokenRules.Count)
            {
                message = string.Format("'{0}' takes {1} argument(s), not {2}.", rule.Name, rule.TokenRules.Count, tokens.Count - 1);
                return false;
            }

            Clause clause = new Clause { Name = rule.Name };
            for (int i = 0; i < rule.TokenRules.Count; i++)
            {
                TokenRule tokenRule = rule.TokenRules[i];
                string token = tokens[i + 1];
                try
                {
                    clause.Values.Add(Convert.ChangeType(token, tokenRule.Type, CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    message = string.Format("Argument {0} '{1}' of '{2}' is not a {3}.", i + 1, token, rule.Name, tokenRule.Type.Name);
                    return false;
                }
                if (tokenRule.Predicate != null && !tokenRule.Predicate(token))
                {
                    message = string.Format("Argument {0} '{1}' of '{2}' is not accepted.", i + 1, token, rule.Name);
                    return false;
                }
            }

            clauses = new List<Clause> { clause };
            return true;
        }
    }
}
