/*
 * Checks the clause compiler that Compiler_Setup builds, using a fresh compiler per case. A
 * "standard" line, in any letter case and with extra spaces, must compile to one clause holding
 * the integer 5. An empty line, an unknown command, a wrong argument count or a non-numeric
 * argument must make CompileString return false, with a message containing the reason.
 */
using CB_Tool;
using Compiler_Functions;
using Xunit;

namespace CB_Tool.Tests
{
    public class CompilerTests
    {
        [Theory]
        [InlineData("standard 5")]
        [InlineData("  STANDARD   5 ")]
        public void StandardCompilesWithItsInt(string line)
        {
            ClauseCompiler compiler = Compiler_Setup.CreateCompiler();

            Assert.True(compiler.CompileString(line, out string message), message);
            Clause clause = compiler.GetClauses()[0];
            Assert.Equal("standard", clause.Name);
            // The array compare checks element type too, so the argument must come out as a boxed
            // int, not a string or another numeric type.
            Assert.Equal(new object[] { 5 }, clause.Values);
        }

        [Theory]
        [InlineData("", "empty")]
        [InlineData("bogus 1", "Known commands : standard")]
        [InlineData("standard 1 2", "takes 1 argument(s), not 2")]
        [InlineData("standard five", "'five'")]
        public void BadLinesAreRefusedWithTheReason(string line, string reason)
        {
            ClauseCompiler compiler = Compiler_Setup.CreateCompiler();

            Assert.False(compiler.CompileString(line, out string message));
            Assert.Contains(reason, message);
        }
    }
}
