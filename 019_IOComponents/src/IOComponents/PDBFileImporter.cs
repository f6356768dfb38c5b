/*
 * Reads a Protein Data Bank file from the path input, outputs its atoms and one line per bond, and
 * previews the atoms as a colored point cloud. The cloud is rebuilt each solution.
 * BeforeSolveInstance discards the previous cloud, and each SolveInstance call adds points colored
 * by element number. AfterSolveInstance then computes the box that ClippingBox returns, and
 * DrawViewportWires draws the points.
 */
using System;
using System.Collections.Generic;
using Rhino.Collections;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Commands;

namespace IOComponents
{
  public class PDBFileImporter : GH_Component
  {
    public PDBFileImporter()
      : base("Import PDB", "PDB", "Import data from Protein Data Bank *.pdb files.",
        "Params", "Input")
    {
    }

    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.ImportPDB_24x24; }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.quarternary | GH_Exposure.obscure; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{383929C0-6515-4899-8B4B-3BD0D0B32471}"); }
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      var file_param = new Grasshopper.Kernel.Parameters.Param_FilePath();
      file_param.FileFilter = "Protein Data Bank files (*.pdb)|*.pdb";
      // The component re-solves when the chosen file changes on disk.
      file_param.ExpireOnFileEvent = true;
      pManager.AddParameter(file_param, "File", "F", "Location of *.pdb file", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      var atom_param = new AtomParam();
      pManager.AddParameter(atom_param, "Atoms", "A", "All atoms in the PDB file", GH_ParamAccess.list);
      pManager.AddLineParameter("Bonds", "B", "Bonds between atoms", GH_ParamAccess.list);
    }

    protected override void BeforeSolveInstance()
    {
      // The previous cloud is disposed before a new one is made, so each solution starts the
      // preview empty.
      if (null != m_displayCloud)
      {
        m_displayCloud.Dispose();
        m_displayCloud = null;
      }
      m_displayCloud = new PointCloud();
      // Stays empty until AfterSolveInstance computes the box for this solution.
      m_displayBox = BoundingBox.Empty;
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      string path = null;
      // A missing or blank path ends this iteration with no outputs and no message.
      if (!DA.GetData(0, ref path))
        return;
      if (String.IsNullOrWhiteSpace(path))
        return;

      var model = PDBFile.Molecule.Parse(path);
      if (null == model)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "File could not be parsed");
        return;
      }

      // The capacity is the number of atoms that have bond entries, used only as a size hint.
      var model_lines = new List<Rhino.Geometry.Line>(model.Bonds.BondData.Count);
      foreach (var item in model.Bonds.BondData)
      {
        var key = item.Key;
        for (int i = 0; i < item.Value.Length; i++)
        {
          var v = item.Value[i];
          // Each bond appears under both atoms, so only the entry whose key is lower becomes a
          // line; for example, entries 3→[7] and 7→[3] give one line from atom 3 to atom 7.
          if (key < v)
          {
            // Bonds that name an atom missing from the atom table produce no line.
            if (model.Atoms.TryGetValue(key, out var p1) &&
              model.Atoms.TryGetValue(v, out var p2))
            {
              model_lines.Add(new Rhino.Geometry.Line(p1.Coordinate, p2.Coordinate));
            }
          }
        }
      }

      // Output Rhino geometry here
      DA.SetDataList(0, model.Atoms.Values);
      DA.SetDataList(1, model_lines);

      // Display geometry
      foreach (var atom in model.Atoms.Values)
      {
        var element = atom.ElementNumber;

        // The color is picked by element number, and any element not listed here falls to HotPink.
        var col = Color.Black; //Default to Carbon color
        switch (element)
        {
          // H
          case 1: col = Color.White; break;
          // C
          case 6: col = Color.Black; break;
          // N
          case 7: col = Color.DarkBlue; break;
          //O
          case 8: col = Color.Red; break;
          // F or Cl
          case 9:
          case 17: col = Color.DarkGreen; break;
          //Br
          case 35: col = Color.Maroon; break;
          // I
          case 53: col = Color.DarkViolet; break;
          // NOBLE GASES Not actually used
          case 2:
          case 10:
          case 18:
          case 36:
          case 54: col = Color.Cyan; break;
          //P
          case 15: col = Color.Orange; break;
          //S
          case 16: col = Color.Yellow; break;
          //B
          case 5: col = Color.Salmon; break;
          // ALKALI METALS NOT ACTUALLY USED
          case 3:
          case 11:
          case 19:
          case 37:
          case 55: col = Color.Violet; break;
          // ALKALI EARTH METALS Not actually used
          case 4:
          case 12:
          case 20:
          case 38:
          case 56:
          case 88: col = Color.DarkGreen; break;
          //Ti
          case 22: col = Color.Gray; break;
          //Fe
          case 26: col = Color.DarkOrange; break;
          //Others
          default: col = Color.HotPink; break;

        }
        // Points accumulate across all SolveInstance calls of one solution, since only
        // BeforeSolveInstance clears the cloud.
        m_displayCloud.Add(atom.Coordinate, col);
      }
    }

    protected override void AfterSolveInstance()
    {
      if (null != m_displayCloud)
      {
        // The accurate box of all points, used to clip the viewport preview.
        m_displayBox = m_displayCloud.GetBoundingBox(true);
      }
    }

    public override BoundingBox ClippingBox
    {
      get
      {
        return m_displayBox;
      }
    }

    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
      base.DrawViewportWires(args);
      if (null != m_displayCloud && m_displayCloud.Count > 0)
      {
        // Atoms are drawn as points of size 4, on top of the base wire preview.
        args.Display.DrawPointCloud(m_displayCloud, 4);
      }
    }

    Rhino.Geometry.PointCloud m_displayCloud;
    private Rhino.Geometry.BoundingBox m_displayBox;
  }
}
