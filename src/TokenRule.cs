using System;

namespace Compiler_Functions
{
    /// <summary>
    /// A token must convert to Type, and its text must pass the predicate; a null predicate accepts any.
    /// </summary>
    public class TokenRule
    {
        public Type Type { get; private set; }
        public Func<string, bool> Predicate { get; private set; }

        public TokenRule(Type type, Func<string, bool> predicate)
        {
            this.Type = type;
            this.Predicate = predicate;
        }
    }
}
