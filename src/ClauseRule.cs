using System.Collections.Generic;

namespace Compiler_Functions
{
    /// <summary>
    /// A clause name followed by one token for each TokenRule, in order.
    /// </summary>
    public class ClauseRule
    {
        public string Name { get; private set; }
        public List<TokenRule> TokenRules { get; private set; }

        public ClauseRule(string name)
        {
            this.Name = name;
            this.TokenRules = new List<TokenRule>();
        }

        public ClauseRule AddTokenRule(TokenRule tokenRule)
        {
            TokenRules.Add(tokenRule);
            return this;
        }
    }
}
