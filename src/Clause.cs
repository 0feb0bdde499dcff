using System.Collections.Generic;

namespace Compiler_Functions
{
    /// <summary>
    /// One compiled line: the name of the rule it matched and its tokens converted to the rule's types.
    /// </summary>
    public class Clause
    {
        public string Name { get; set; }

        public List<object> Values { get; } = new List<object>();
    }
}
