/*
 * Runs Host.Program.Main on the sample drawing, feeding commands through a redirected standard
 * input and capturing everything written to the console. The tests check the text written by the
 * CBS and CBB commands and the block references listed when Main ends, and they read and change
 * the saved BlockPath and Floor settings. xUnit builds a new instance for each test, so the
 * settings are captured before each test and saved back in Dispose. Two tests open the drawing
 * with no commands, then inspect the working database that Main leaves behind.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using CB_Tool.Properties;
using Xunit;

namespace CB_Tool.Tests
{
    /// <summary>
    /// Runs the host's entry on the sample drawing with commands on standard input. One class, so
    /// the console is never shared; the user settings are put back after each test.
    /// </summary>
    public class HostTests : IDisposable
    {
        /// <summary>
        /// From a build folder such as tests/CB_Tool.Tests/bin/Debug/&lt;framework&gt;/, five steps
        /// up reach the repository root, so this is its stubs folder.
        /// </summary>
        static readonly string Stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs"));
        /// <summary>
        /// The handles of the sample drawing's six objects, given to CBS as its selection.
        /// </summary>
        const string AllHandles = "20 21 22 23 24 25";
        readonly string blockPath = Settings.Default.BlockPath;
        readonly double floor = Settings.Default.Floor;

        public void Dispose()
        {
            Settings.Default.BlockPath = blockPath;
            Settings.Default.Floor = floor;
            // Save is needed because CBS and set-path change the saved settings, and the change
            // would otherwise stay for the next test.
            Settings.Default.Save();
        }

        static string Run(string input)
        {
            // The real console streams are restored in the finally block, so a failing command
            // cannot leave later tests writing into a dead StringWriter.
            TextReader keyboard = Console.In;
            TextWriter screen = Console.Out;
            StringWriter output = new StringWriter();
            // Main's loop stops when ReadLine returns null, which happens at the end of this
            // string, so Run returns once every command has run.
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            try
            {
                Host.Program.Main(new[] { Path.Combine(Stubs, "Conveyors.dwg") });
            }
            finally
            {
                Console.SetIn(keyboard);
                Console.SetOut(screen);
            }
            return output.ToString();
        }

        /// <summary>Opens the sample drawing and returns the first reference of the block.</summary>
        static ObjectId OpenSampleAndFind(string blockName)
        {
            // With empty input, Main only opens the drawing, makes it the working database and
            // lists it, and that database is still current afterwards.
            Run("");
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction transaction = db.TransactionManager.StartTransaction())
                return ((BlockTableRecord)transaction.GetObject(db.CurrentSpaceId, OpenMode.ForRead))
                    .First(id => (transaction.GetObject(id, OpenMode.ForRead) as BlockReference)?.Name == blockName);
        }

        [Fact]
        public void CbsPlacesSupportsAtStraightJoints()
        {
            Settings.Default.BlockPath = Path.Combine(Stubs, "Library");

            // The last line, 0, answers the floor prompt.
            string output = Run("CBS\n" + AllHandles + "\n0\n");

            Assert.Contains("connector pairs : 3", output);
            // This is the format of the listing Main prints after its loop: name, position, then
            // dynamic properties.
            Assert.Contains("CB_SUP_2C_W1100 (3000,0,0) Height_1=1600 Height_2=1600 Bracket_L1-A_Pos=1210 Baseplate_1=STD", output);
            Assert.Contains("CB_SUP_CROSS-BRACE_045x140_CABLE (3000,-590,1400) Length=1100", output);
            Assert.Contains("CB_SUP_2C_W1100 (6020,0,0)", output);
            // Each CBS support appears once in that closing listing, so the count is two.
            Assert.Equal(2, output.Split("CB_SUP_2C_W1100 (").Length - 1);
        }

        [Fact]
        public void CbsSavesTheFloorAndBlankTakesIt()
        {
            Settings.Default.BlockPath = Path.Combine(Stubs, "Library");

            // 1000.7 is stored as 1000, and the blank answer in the second run reuses it; with
            // floor 1000 the height drops from 1600 to 600.
            string output = Run("CBS\n" + AllHandles + "\n1000.7\nCBS\n" + AllHandles + "\n\n");

            Assert.Equal(1000, Settings.Default.Floor);
            Assert.Contains("CB_SUP_2C_W1100 (3000,0,1000) Height_1=600 Height_2=600", output);
            // Two runs of two supports each give four supports at z = 1000.
            Assert.Equal(4, output.Split(",1000) Height_1=600 Height_2=600").Length - 1);
            Assert.DoesNotContain("CROSS-BRACE", output);
        }

        [Fact]
        public void CbsWithoutTheLibraryStops()
        {
            Settings.Default.BlockPath = "";

            // With no block path, loading the support block fails and CBS stops.
            Assert.Contains("loading CB_SUP_2C_W1100 failed.", Run("CBS\n" + AllHandles + "\n0\n"));
        }

        [Fact]
        public void CbbStandardPrintsConnectorsAndBlankRepeatsIt()
        {
            // The blank line must repeat the step taken for handle 20, so its Out connector at
            // (3000,0,0) is printed twice; *Cancel* ends CBB, and end of input ends Main.
            string output = Run("CBB\nstandard 1\n20\n\n21\n*Cancel*\n");

            Assert.Equal(2, output.Split("Direction : Out\nPosition : (3000,0,0)").Length - 1);
        }

        [Fact]
        public void CbbInclinedPrintsConnectorsAndRefusesABadSign()
        {
            string output = Run("CBB\ninclined 1 + 2\n22\ninclined 1 * 2\n*Cancel*\n");

            Assert.Contains("Direction : Out\nPosition : (3000,0,0)", output);
            // The message names the argument by its 1-based position, here 2 for the operator.
            Assert.Contains("Argument 2 '*' of 'inclined' is not accepted.", output);
        }

        [Fact]
        public void CbbSetPathIsWhereCbsFindsItsBlocks()
        {
            string library = Path.Combine(Stubs, "Library");
            Settings.Default.BlockPath = "";

            // One Main run: set-path stores the quoted folder, *Cancel* leaves CBB, then CBS loads
            // its blocks from that folder.
            string output = Run("CBB\nset-path path \"" + library + "\"\n*Cancel*\nCBS\n" + AllHandles + "\n0\n");

            Assert.Equal(library, Settings.Default.BlockPath);
            Assert.Contains("CB_SUP_2C_W1100 (3000,0,0)", output);
        }

        [Fact]
        public void PointsWithoutConnectorXmlAreSkipped()
        {
            ObjectId frame = OpenSampleAndFind("CB_FRAME");

            // CB_FRAME's points carry no connector XML, so no connectors are found and no CB info
            // is parsed.
            Assert.Empty(MechanicalConnector.ParseMechanicalConnectors(frame));
            Assert.False(Block_Analyser.TryParseCBInfo(frame, out CB_Info info));
        }

        [Fact]
        public void ParsingConnectorsAgainBuildsNoNewSerializer()
        {
            ObjectId conveyor = OpenSampleAndFind("CB_STRAIGHT_3000");
            // XmlSerializer loads the code it generates in assemblies of this name, so the count
            // grows whenever parsing builds a new serializer.
            Func<int> generated = () => AppDomain.CurrentDomain.GetAssemblies().Count(a => a.GetName().Name == "Microsoft.GeneratedCode");
            // The first parse may build the serializer, so counting starts only after it.
            MechanicalConnector.ParseMechanicalConnectors(conveyor);
            int before = generated();

            Assert.Equal(2, MechanicalConnector.ParseMechanicalConnectors(conveyor).Count);
            Assert.Equal(before, generated());
        }
    }
}
