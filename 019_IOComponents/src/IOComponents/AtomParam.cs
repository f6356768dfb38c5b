/*
 * Carries atoms parsed from PDB records through Grasshopper. AtomParam is a hidden list parameter
 * of AtomGoo items, and each AtomGoo holds one Atom.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using IOComponents.PDBFile;

namespace IOComponents
{
  /// <summary>Atoms read from a Protein Data Bank file.</summary>
  public class AtomParam : GH_Param<AtomGoo>
  {
    public AtomParam()
      : base("Atom", "Atom", "Atoms of a molecule", "Params", "Primitive", GH_ParamAccess.list)
    {
    }

    public override Guid ComponentGuid
    {
      // Grasshopper identifies the parameter in saved definitions by this fixed GUID, so it must
      // stay unchanged.
      get { return new Guid("{375FF82F-893D-453A-9D5A-5F88010FD39E}"); }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.hidden; }
    }
  }

  public class AtomGoo : GH_Goo<Atom>
  {
    public AtomGoo() { }
    public AtomGoo(Atom atom) : base(atom) { }

    public override string TypeName => "Atom";
    public override string TypeDescription => "An atom of a molecule: element and position";
    /// <summary>
    /// The copy wraps the same Atom object; Atom's setters are private.
    /// </summary>
    public override IGH_Goo Duplicate() => new AtomGoo(Value);
    public override string ToString() => Value?.ToString() ?? "No atom";

    public override bool CastFrom(object source)
    {
      // Anything that is not an Atom, including null or another AtomGoo, is refused.
      if (!(source is Atom atom))
        return false;
      Value = atom;
      return true;
    }
  }
}
