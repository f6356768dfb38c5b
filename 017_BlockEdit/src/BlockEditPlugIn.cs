/*
 * Saves and restores the block in-place editor's data in the Rhino document, and loads images from
 * embedded resources. Rhino calls ShouldCallWriteDocument first, and WriteDocument runs only when
 * it returns true. Writing and reading both use an outer chunk and an inner chunk with the same
 * id. The inner chunk holds the data of the editor's collection. A persisted boolean setting is
 * read through the static Instance, which the constructor sets.
 */
#pragma warning disable 1591

using System.Reflection;
using System.Runtime.InteropServices;

using Eto.Forms;

using Rhino.UI;

[assembly: AssemblyTitle("BlockEdit")]
[assembly: AssemblyProduct("BlockEdit")]
[assembly: AssemblyCopyright("Developed by Sam Placeholder, Copyright © 2014-2020")]
[assembly: Guid("E04E107B-CF2C-4751-96BE-7DB066F42F83")]

namespace BlockEdit
{
  using System;
  using System.Drawing;

  using global::Rhino;
  using Rhino.Commands;
  using Rhino.DocObjects;
  using Rhino.FileIO;
  using Rhino.Geometry;
  using Rhino.PlugIns;
  using Rhino.UI.Controls;

  ///<summary>
  /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
  /// class. DO NOT create instances of this class yourself. It is the
  /// responsibility of Rhino to create an instance of this class.</para>
  ///</summary>
  public class BlockEditPlugIn : PlugIn
  {
    /// <summary>
    /// Rhino creates this class, and the constructor publishes it as Instance. Until then, the
    /// static PromptToPromptToShellExecute property has no Settings to use.
    /// </summary>
    public BlockEditPlugIn()
    {
      // ReSharper disable once VirtualMemberCallInConstructor
      Instance = this;
    }

    public static BlockEditPlugIn Instance { get; private set; }

    private const string PROMPT_TO_PROMPT_TO_SHELL_EXECUTE_KEY = "PromptToPromptToShellExecute";

#region plug-in overrides

    protected override LoadReturnCode OnLoad(ref string errorMessage)
    {
      return base.OnLoad(ref errorMessage);
    }

    /// <summary>
    /// This checks RhinoDoc.ActiveDoc, not the document being written. Data is written only when
    /// that document has an editor, an in-place edit is running, and its collection is prepared for
    /// editing.
    /// </summary>
    protected override bool ShouldCallWriteDocument(FileWriteOptions options)
    {
      var doc = RhinoDoc.ActiveDoc;
      if (null == doc)
        return false;
      Editor bee = Editor.TryGet(doc.RuntimeSerialNumber);
      return null != bee
        && bee.InPlaceEditIsRunning
        && bee.Collection.ModelPreparedForEdit;
    }

    protected override void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
    {
      // When only selected objects are saved, no plug-in data is written at all.
      if (options.WriteSelectedObjectsOnly)
        return;

      const uint BEGIN_CHUNK = 0x40008000;
      const int MAJOR_VERSION = 1;
      const int MINOR_VERSION = 0;

      // If the outer chunk cannot be opened, nothing is written and no error is reported.
      if (!archive.BeginWrite3dmChunk(BEGIN_CHUNK, MAJOR_VERSION, MINOR_VERSION))
        return;

      bool rc;
      if (archive.BeginWrite3dmChunk(BEGIN_CHUNK, MAJOR_VERSION, MINOR_VERSION))
      {
        var bee = Editor.Get(doc.RuntimeSerialNumber);
        rc = bee.Collection.WriteDocument(doc, archive, options);

        // Each chunk that was opened is closed, even after a failed collection write, so the
        // archive stays balanced. Any failure prints one error line.
        if (!archive.EndWrite3dmChunk())
          rc = false;
      }
      else
        rc = false;

      if (!archive.EndWrite3dmChunk())
        rc = false;

      if (!rc)
        RhinoApp.WriteLine(Localization.LocalizeString("Error writing BlockEdit document data", 1));
    }

    protected override void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
    {
      const uint BEGIN_CHUNK = 0x40008000;
      const int MAJOR_VERSION = 1;
      const int MINOR_VERSION = 0;

      if (!archive.BeginRead3dmChunk(BEGIN_CHUNK, out int majorVersion, out int minorVersion))
        return;

      bool rc = true;
      // Only major version 1 is read, with any minor version of 0 or more. For example, 1.2 is
      // read and 2.0 is skipped. A skipped major version still closes the outer chunk and reports
      // no error.
      if (MAJOR_VERSION == majorVersion && minorVersion >= MINOR_VERSION)
      {
        if (archive.BeginRead3dmChunk(BEGIN_CHUNK, out int subMajorVersion, out int subMinorVersion))
        {
          // The editor is captured before Get. When the document is not being opened and had no
          // editor before, the editor from Get is removed again.
          var existingEditor = Editor.TryGet(doc);
          var bee = Editor.Get(doc.RuntimeSerialNumber);
          rc = (null != bee) && bee.Collection.ReadDocument(doc, archive, options);
          if (!options.OpenMode && existingEditor == null)
          {
            Editor.RemoveEditor(doc.RuntimeSerialNumber);
          }

          // Passing true lets the chunk close even if some data in it was not read.
          if (!archive.EndRead3dmChunk(true))
            rc = false;
        }
        else
          rc = false;
      }

      if (!archive.EndRead3dmChunk(true))
        rc = false;

      if (!rc)
        RhinoApp.WriteLine(Localization.LocalizeString("Error reading BlockEdit plug-in data", this, 2));
    }

    public static Bitmap GetBitmap(string resourceName)
    {
      // Load bitmap from embedded resource
      try
      {
        // Resources are looked up in the assembly that holds EditItem. A missing resource, or any
        // exception while decoding it, gives null.
        using (var stream = typeof(EditItem).Assembly.GetManifestResourceStream(resourceName))
        {
          if (stream == null) return null;
          return new Bitmap(stream);
        }
      }
      catch (Exception)
      {
        return null;
      }
    }

    public static Eto.Drawing.Image GetImage(string resourceId)
    {
      var icon = GetBitmap(resourceId);
      // A null bitmap gives a null image rather than an error.
      return icon?.ToEto();
    }

#endregion plug-in overrides

    /// <summary>
    /// The value is stored in the plug-in settings and is true until it is set.
    /// </summary>
    public static bool PromptToPromptToShellExecute
    {
      get => Instance.Settings.GetBool(PROMPT_TO_PROMPT_TO_SHELL_EXECUTE_KEY, true);
      set => Instance.Settings.SetBool(PROMPT_TO_PROMPT_TO_SHELL_EXECUTE_KEY, value);
    }
  }
}
