using System;
using System.Collections.Generic;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;

namespace Commands.Internal
{
  // Placeholder for PlotWidth exposure, pending conversion to OpenNURBS
  // Equivalent of CRhinoDoc:CRhinoPlotWidth
  internal class PlotWidth
  {
    // Summary:
    //     Constructs an "empty" plot width
    public PlotWidth()
    {
      Construct(UnsafeNativeMethods.PlotWidtConstruction.Empty);
    }

    // Summary:
    //     Constructs an instance from width
    // Parameters:
    //   width:
    //     Specified width
    public PlotWidth(double width)
    {
      Construct(UnsafeNativeMethods.PlotWidtConstruction.Width, width);
    }

    // Summary:
    //     Constructs an instance from width and type
    // Parameters:
    //   width:
    //     Specified width
    //
    //   type:
    //     Type
    public PlotWidth(double width, RhinoPlotWidthType type)
    {
      Construct(UnsafeNativeMethods.PlotWidtConstruction.WidthAndType, width, type);
    }


    /// <summary>
    /// The native call may rewrite type and width, so the values read back after the call are
    /// stored, not the arguments.
    /// </summary>
    private void Construct(UnsafeNativeMethods.PlotWidtConstruction arg, double width = 0.0, RhinoPlotWidthType type = RhinoPlotWidthType.ByLayer)
    {
      using (var sh = new StringHolder())
      {
        IntPtr pString = sh.NonConstPointer();
        UnsafeNativeMethods.CRhinoPlotWidth_Construct(arg, ref type, ref width, pString);
        Type = type;
        Width = width;
        Text = sh.ToString();
      }
    }


    public  string    Text   { get; private set;   }
    // Summary:
    //     The actual width.
    public double Width { get; private set; }


    // Summary:
    //     The CRhinoPlotWidth::PlotWidthType of this instance.
    public RhinoPlotWidthType Type { get; private set; }

    // Summary:
    //     Copies the contents of the source plot width to the this instance.
    // Parameters:
    //   source:
    public void From(PlotWidth source)
    {
      Text = source.Text;
      Type = source.Type;
      Width = source.Width;
    }

    // Summary:
    //     Constructs an instance from string
    // Parameters:
    //   valueString:
    public bool FromString(string valueString)
    {
      // On failure the method returns false before assigning, so the instance keeps its old
      // values.
      var typ = Type;
      var wid = Width;
      using (var sh = new StringHolder())
      {
        IntPtr pString = sh.NonConstPointer();
        if (!UnsafeNativeMethods.CRhinoPlotWidth_FromString(valueString, ref typ, ref wid, pString))
          return false;
        Type = typ;
        Width = wid;
        Text = sh.ToString();
        return true;
      }
    }

    public static RhinoPlotWidthType TypeFromWidth(double width)
    {
      return UnsafeNativeMethods.CRhinoPlotWidth_TypeFromWidth(width);
    }

    // Summary:
    //     Obtains the RhinoGetPlotWidthArgs with all options, excluding RhinoForceByParents
    public static RhinoGetPlotWidthArgs AllButBy => UnsafeNativeMethods.CRhinoPlotWidth_AllButBy();

    // Summary:
    //     Obtains the string of a PlotWidthType object having the ByLayer type
    public static string ByLayerString => GetStaticString(RhinoPlotWidthType.ByLayer, ref g_by_layer_string);

    // Summary:
    //     Obtains the string of a PlotWidthType object having the ByParent type
    public static string ByParentString => GetStaticString(RhinoPlotWidthType.ByParent, ref g_by_parent_string);

    // Summary:
    //     Obtains the string of a PlotWidthType object having the Varies type
    public static string VariesString => GetStaticString(RhinoPlotWidthType.Varies, ref g_varies_string);

    // Summary:
    //     Obtains the string of a PlotWidthType object having the Default type
    public static string DefaultString => GetStaticString(RhinoPlotWidthType.Default, ref g_default_string);

    // Summary:
    //     Obtains the string of a PlotWidthType object having the NoPrint type
    public static string NoPrintString => GetStaticString(RhinoPlotWidthType.NoPrint, ref g_no_print_string);

    // Summary:
    //     Obtains the string of a PlotWidthType object having the Hairline type
    public static string HairlineString => GetStaticString(RhinoPlotWidthType.Hairline, ref g_hairline_string);

    static string g_by_layer_string;
    static string g_by_parent_string;
    static string g_varies_string;
    static string g_default_string;
    static string g_no_print_string;
    static string g_hairline_string;

    /// <summary>
    /// Caches the native text per type in the given field; if the native call fails the field stays
    /// null, null is returned and the lookup is retried next time.
    /// </summary>
    static string GetStaticString(RhinoPlotWidthType type, ref string member)
    {
      if (member != null)
        return member;
      using (var sh = new StringHolder())
      {
        var pString = sh.NonConstPointer();
        var rc = UnsafeNativeMethods.CRhinoPlotWidth_GetTypeString(type, pString);
        if (rc)
          member = sh.ToString();
        return member;
      }
    }

    // Summary:
    //     Fills in a list with specified options.
    //     Obtain quiet list of widths and labels and ids
    // Parameters:
    //   args:
    //     The plot widths to obtain or get
    //
    //   quietly:
    //     Whether or not to report errors.
    //
    //   widths:
    //     The list to fill.
    //
    // Returns:
    //     The number of plot widths obtained.
    public static int GetPlotWidths(RhinoGetPlotWidthArgs args, bool quietly, out List<PlotWidth> widths)
    {
      widths = new List<PlotWidth>();
      using (var types = new SimpleArrayInt())
      {
        using (var texts = new ClassArrayString())
        {
          using (var values = new SimpleArrayDouble())
          {
            int count = UnsafeNativeMethods.CRhinoPlotWidth_GetDefaultWidthsEx(args, quietly, types.NonConstPointer(), values.NonConstPointer(), 
              texts.NonConstPointer());
            // Zero or negative counts are returned as-is with an empty list.
            if (count < 1)
              return count;
            int[] riType = types.ToArray();
            double[] rval = values.ToArray();
            string[] rtext = texts.ToArray();
            // Assumes the three native arrays each hold at least count entries in matching order.
            for (int i = 0; i < count; i++)
              widths.Add(new PlotWidth
              {
                Type = (RhinoPlotWidthType)riType[i],
                Width = rval[i],
                Text = rtext[i]
              });
            return widths.Count;

          }
        }
      }
    }


    // Summary:
    //     Reads a file containing plot widths.  Remove duplicates and invalid widths.
    //
    // Parameters:
    //   fileName:
    //     Path to the file.
    //
    //   quietly:
    //     true if the method should not interact with the user.
    //
    //   widths:
    //     The list to add the plot widths to.
    //
    // Returns:
    //     true if the method succeeds, false otherwise.

    public static bool ReadPlotWidthFile(string fileName, bool quietly, out List<PlotWidth> widths)
    {
      widths = new List<PlotWidth>();
      using (var types = new SimpleArrayInt())
      {
        using (var texts = new ClassArrayString())
        {
          using (var values = new SimpleArrayDouble())
          {
            var rc = UnsafeNativeMethods.CRhinoPlotWidth_ReadPlotWidthFile(fileName, quietly, types.NonConstPointer(), values.NonConstPointer(), texts.NonConstPointer());
            if (!rc)
              return false;
            int[] riType = types.ToArray();
            double[] rval = values.ToArray();
            string[] rtext = texts.ToArray();
            // Length comes from the type array; the value and text arrays must be at least as
            // long.
            for (int i = 0, count = riType.Length; i < count; i++)
              widths.Add(new PlotWidth
              {
                Type = (RhinoPlotWidthType)riType[i],
                Width = rval[i],
                Text = rtext[i]
              });
            return true;
          }
        }
      }
    }
  }
}
