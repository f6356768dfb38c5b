using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Rhino.Geometry;

namespace IOComponents.PDBFile
{
  /// <summary>
  /// The atoms and bonds of a Protein Data Bank file: ATOM and HETATM records give the atoms (by serial number),
  /// CONECT records the bonds. Only the first model is read (up to the first ENDMDL).
  /// </summary>
  public class Molecule
  {
    public Dictionary<int, Atom> Atoms { get; } = new Dictionary<int, Atom>();
    public Bonds Bonds { get; } = new Bonds();

    /// <summary>
    /// Null when the file cannot be read or holds no atom. A record whose serial number or coordinates cannot be
    /// read is skipped; of two atoms with one serial number the first is kept.
    /// </summary>
    public static Molecule Parse(string path)
    {
      string[] lines;
      try
      {
        lines = File.ReadAllLines(path);
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
      {
        return null;
      }

      var molecule = new Molecule();
      foreach (var line in lines)
      {
        var record = Column(line, 1, 6);
        if (record == "ENDMDL")
          break;
        if (record == "ATOM" || record == "HETATM")
        {
          var atom = Atom.Parse(line);
          if (atom != null && !molecule.Atoms.ContainsKey(atom.Serial))
            molecule.Atoms.Add(atom.Serial, atom);
        }
        else if (record == "CONECT" && int.TryParse(Column(line, 7, 11), out var serial))
        {
          // Up to four bonded atoms, in columns 12-16, 17-21, 22-26 and 27-31.
          for (var start = 12; start <= 27; start += 5)
            if (int.TryParse(Column(line, start, start + 4), out var other))
              molecule.Bonds.Add(serial, other);
        }
      }
      return molecule.Atoms.Count == 0 ? null : molecule;
    }

    /// <summary>The text in the 1-based columns first to last, trimmed; empty past the end of the line.</summary>
    internal static string Column(string line, int first, int last)
    {
      if (line.Length < first)
        return "";
      return line.Substring(first - 1, Math.Min(last, line.Length) - first + 1).Trim();
    }
  }

  /// <summary>Bonds between atoms by serial number, each listed under both of its atoms, once.</summary>
  public class Bonds
  {
    readonly SortedDictionary<int, SortedSet<int>> m_bonds = new SortedDictionary<int, SortedSet<int>>();

    /// <summary>An atom bonded to itself is no bond.</summary>
    public void Add(int a, int b)
    {
      if (a == b)
        return;
      Partners(a).Add(b);
      Partners(b).Add(a);
    }

    SortedSet<int> Partners(int serial)
    {
      if (!m_bonds.TryGetValue(serial, out var set))
        m_bonds.Add(serial, set = new SortedSet<int>());
      return set;
    }

    public IDictionary<int, int[]> BondData => m_bonds.ToDictionary(b => b.Key, b => b.Value.ToArray());
  }

  public class Atom
  {
    // Element symbols by atomic number.
    static readonly string[] g_elements = (
      "H He Li Be B C N O F Ne Na Mg Al Si P S Cl Ar K Ca Sc Ti V Cr Mn Fe Co Ni Cu Zn Ga Ge As Se Br Kr Rb Sr Y Zr " +
      "Nb Mo Tc Ru Rh Pd Ag Cd In Sn Sb Te I Xe Cs Ba La Ce Pr Nd Pm Sm Eu Gd Tb Dy Ho Er Tm Yb Lu Hf Ta W Re Os Ir " +
      "Pt Au Hg Tl Pb Bi Po At Rn Fr Ra Ac Th Pa U Np Pu Am Cm Bk Cf Es Fm Md No Lr Rf Db Sg Bh Hs Mt Ds Rg Cn Nh " +
      "Fl Mc Lv Ts Og").Split(' ');

    public int Serial { get; private set; }
    public string Name { get; private set; }
    public string Element { get; private set; }
    /// <summary>The atomic number; 0 for a symbol that names no element.</summary>
    public int ElementNumber { get; private set; }
    public Point3d Coordinate { get; private set; }

    /// <summary>
    /// An ATOM or HETATM record: serial in columns 7-11, name 13-16, x, y, z in 31-38, 39-46, 47-54, element
    /// symbol in 77-78. Without a symbol the element is read from the name, whose first two columns hold it right
    /// aligned (" CA " is carbon, "CA  " calcium). Null when the serial or a coordinate cannot be read.
    /// </summary>
    internal static Atom Parse(string line)
    {
      double x = 0, y = 0, z = 0;
      var ok = int.TryParse(Molecule.Column(line, 7, 11), out var serial) &&
        TryNumber(Molecule.Column(line, 31, 38), out x) &&
        TryNumber(Molecule.Column(line, 39, 46), out y) &&
        TryNumber(Molecule.Column(line, 47, 54), out z);
      if (!ok)
        return null;
      var element = Molecule.Column(line, 77, 78);
      if (element.Length == 0)
      {
        var head = line.Length >= 14 ? line.Substring(12, 2) : "";
        element = (head.Length == 2 && !char.IsLetter(head[0]) ? head.Substring(1) : head).Trim();
      }
      var number = Array.FindIndex(g_elements, e => string.Equals(e, element, StringComparison.OrdinalIgnoreCase)) + 1;
      return new Atom
      {
        Serial = serial,
        Name = Molecule.Column(line, 13, 16),
        Element = element,
        ElementNumber = number,
        Coordinate = new Point3d(x, y, z)
      };
    }

    static bool TryNumber(string text, out double value) =>
      double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

    public override string ToString() => $"{Element} {Serial} {Name} at {Coordinate}";
  }
}
