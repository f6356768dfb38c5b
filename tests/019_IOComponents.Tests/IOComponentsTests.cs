/*
 * Tests Grasshopper components run by ComponentHostPlugIn: a PDB molecule importer and a pair of
 * data output and input components. `_-SolveComponent <name> …` adds a component to
 * ComponentHostPlugIn.Document and solves it, and Last reads the newest one. Components that watch
 * a file solve again on another thread when it changes, so those tests poll with WaitFor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Grasshopper.Kernel;
using IOComponents;
using IOComponents.PDBFile;
using Rhino;
using Rhino.Runtime;
using Xunit;

public class IOComponentsTests
{
  static IOComponentsTests()
  {
    StandInHost.LoadPlugIn(typeof(ComponentHostPlugIn).Assembly);
    ComponentHostPlugIn.LoadLibrary(typeof(PDBFileImporter).Assembly);
  }

  static string Temp(string name) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);
  /// <summary>
  /// Relies on the newest component being last in the document's object list.
  /// </summary>
  static GH_Component Last => (GH_Component)ComponentHostPlugIn.Document.Objects.Last();
  /// <summary>
  /// AllData(true) skips null items, so only real values are turned into strings.
  /// </summary>
  static string[] Output(GH_Component c, int index) => c.Params.Output[index].VolatileData.AllData(true).Select(g => g.ToString()).ToArray();
  static string Messages(GH_RuntimeMessageLevel level) => string.Join("\n", Last.RuntimeMessages(level));

  /// <summary>Waits (10 s at most) for a solution that a file event starts on another thread.</summary>
  static void WaitFor(Func<bool> done)
  {
    var clock = Stopwatch.StartNew();
    // Polls every 50 ms and gives up silently after 10 s; the assertion that follows then reports
    // the failure.
    while (clock.Elapsed.TotalSeconds < 10 && !done())
      Thread.Sleep(50);
  }

  /// <summary>
  /// Besides bad atoms, the CONECT records test bond cleanup: atom 2 lists itself, atom 3 lists
  /// atom 1 twice, and atom 4 bonds to an atom 9 that does not exist.
  /// </summary>
  const string Water =
    "HETATM    1  O   HOH A   1       0.000   0.000   0.000  1.00  0.00           O\n" +
    "HETATM    2  H1  HOH A   1       0.957   0.000   0.000  1.00  0.00           H\n" +
    "HETATM    3  H2  HOH A   1      -0.240   0.927   0.000  1.00  0.00           H\n" +
    "ATOM      4  CA  GLY A   2       3.000   1.000   2.000  1.00  0.00\n" +
    "ATOM      5 FE   HEM A   3       1.000   x.000   2.000  1.00  0.00\n" +
    "ATOM      4  N   GLY A   2       9.000   9.000   9.000  1.00  0.00\n" +
    "CONECT    1    2    3\n" +
    "CONECT    2    1    2\n" +
    "CONECT    3    1    1\n" +
    "CONECT    4    9\n" +
    "ENDMDL\n" +
    "ATOM      6 FE   HEM A   3       1.000   1.000   2.000  1.00  0.00          FE\n";

  [Fact]
  public void ImportPdbGivesAtomsAndEachBondOnceAndReadsItsFileAgainWhenItChanges()
  {
    var path = Temp(".pdb");
    File.WriteAllText(path, Water);
    RhinoApp.RunScript($"_-SolveComponent PDB \"{path}\"", false);
    // Each bond appears once as a line: 1-2 and 1-3. Repeats from rows 2 and 3, the self-bond and
    // the bond to the missing atom 9 give no line.
    Assert.Equal(new[] { "O 1 O at 0,0,0", "H 2 H1 at 0.957,0,0", "H 3 H2 at -0.24,0.927,0", "C 4 CA at 3,1,2" }, Output(Last, 0));
    Assert.Equal(new[] { "Line 0,0,0 to 0.957,0,0", "Line 0,0,0 to -0.24,0.927,0" }, Output(Last, 1));

    // The file path watches its file: writing it again solves the component again.
    File.WriteAllText(path, "HEADER    NO ATOMS\nCONECT    1    2\n");
    WaitFor(() => Messages(GH_RuntimeMessageLevel.Error) != "");
    Assert.Equal("File could not be parsed", Messages(GH_RuntimeMessageLevel.Error));
  }

  [Fact]
  public void ParserReadsRecordsByColumnAndListsBondsBothWaysOnce()
  {
    var path = Temp(".pdb");
    File.WriteAllText(path, Water);
    var molecule = Molecule.Parse(path);
    // The unreadable atom 5, the second atom 4 and everything after ENDMDL are left out.
    Assert.Equal(new[] { 1, 2, 3, 4 }, molecule.Atoms.Keys.OrderBy(k => k));
    // Elements come from the element column (O 8, H 1). Atom 4 has no column, so its name CA gives
    // carbon, 6.
    Assert.Equal(new[] { 8, 1, 1, 6 }, molecule.Atoms.Values.Select(a => a.ElementNumber));
    var bonds = molecule.Bonds.BondData;
    // BondData lists each bond under both atoms. Atom 9 gets the entry 4 even though it has no
    // atom record, and self-bonds and repeats are dropped.
    Assert.Equal(new[] { 2, 3 }, bonds[1]);
    Assert.Equal(new[] { 1 }, bonds[2]);
    Assert.Equal(new[] { 1 }, bonds[3]);
    Assert.Equal(new[] { 9 }, bonds[4]);
    Assert.Equal(new[] { 4 }, bonds[9]);

    File.WriteAllText(path, "ATOM      1 FE   HEM A   3       1.000   1.000   2.000\nATOM      2 FE   HEM A   3       1.000   1.000   2.000  1.00  0.00           C\n");
    // The first atom has no element column, so its name FE gives 26. The second has the column C,
    // which wins over the name: 6.
    Assert.Equal(new[] { 26, 6 }, Molecule.Parse(path).Atoms.Values.Select(a => a.ElementNumber));
    // A file that does not exist parses to null.
    Assert.Null(Molecule.Parse(Temp(".pdb")));
  }

  [Fact]
  public void DataOutputWritesAFileThatDataInputReadsAndWatches()
  {
    var file = Temp(".ghdata");
    // Three inputs get the values "1;2;3", "hello" and "1,2,3" and are written to the destination
    // file.
    RhinoApp.RunScript($"_-SolveComponent Output 3 Destination \"{file}\" Enter 1;2;3 hello 1,2,3", false);
    Assert.True(File.Exists(file));
    RhinoApp.RunScript($"_-SolveComponent Input Source \"{file}\" Enter", false);
    var input = Last;
    Assert.Equal(new[] { "A", "B", "C" }, input.Params.Output.Select(p => p.NickName));
    Assert.Equal(new[] { "1", "2", "3" }, Output(input, 0));
    Assert.Equal(new[] { "hello" }, Output(input, 1));
    Assert.Equal(new[] { "1,2,3" }, Output(input, 2));
    // The input names its outputs A, B and C and shows the file name without extension as its
    // message.
    Assert.Equal(Path.GetFileNameWithoutExtension(file), input.Message);

    // Writing the file again: the watching input solves again, with one output.
    RhinoApp.RunScript($"_-SolveComponent Output 1 Destination \"{file}\" Enter 8", false);
    // The input rebuilds its outputs to match the file, which now has one value, 8.
    WaitFor(() => input.Params.Output.Count == 1 && Output(input, 0).SequenceEqual(new[] { "8" }));
    Assert.Equal(new[] { "8" }, Output(input, 0));

    // Set to Never: a change of the file does not solve the input, not even with the next solution.
    ((DataInputComponent)input).DelayOnSourceChange = TimeSpan.MaxValue;
    RhinoApp.RunScript($"_-SolveComponent Output 1 Destination \"{file}\" Enter 9", false);
    // Leaves time for any file event to arrive before the check.
    Thread.Sleep(1000);
    // Even a full new solution does not read the changed file, so 8 stays.
    ComponentHostPlugIn.Document.NewSolution(false);
    Assert.Equal(new[] { "8" }, Output(input, 0));
  }

  [Fact]
  public void DataComponentsReportMissingDestinationAndCorruptSource()
  {
    RhinoApp.RunScript("_-SolveComponent Output Enter Enter 1", false);
    Assert.Equal("No destination file has been specified.", Messages(GH_RuntimeMessageLevel.Warning));

    var file = Temp(".ghdata");
    File.WriteAllText(file, "not a data file");
    RhinoApp.RunScript($"_-SolveComponent Input Source \"{file}\" Enter", false);
    Assert.Equal("Source data file is corrupt.", Messages(GH_RuntimeMessageLevel.Error));
  }
}
