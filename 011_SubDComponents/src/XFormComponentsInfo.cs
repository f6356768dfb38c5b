/*
 * Describes the plugin library to Grasshopper through GH_AssemblyInfo overrides. Each override
 * returns fixed metadata: description, icon, license, name, version, library id and author
 * details. The license value is cast from an integer.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;
using Grasshopper.Kernel;
using XformComponents.Properties;

public class XFormComponentsInfo : GH_AssemblyInfo
{
  public override string Description
  {
    get { return "Provides components for transformation and deformation operations"; }
  }

  public override Bitmap Icon
  {
    get { return Resources.TransformComponentsLibrary; }
  }

  public override GH_LibraryLicense License
  {
    get { return (GH_LibraryLicense)7; }
  }

  public override string Name
  {
    get { return "Transform Components"; }
  }

  public override string Version
  {
    get { return "1.0.0.0"; }
  }

  /// <summary>
  /// A fixed GUID that identifies this library to Grasshopper, so changing it would make the
  /// library appear to be a different one.
  /// </summary>
  public override Guid Id => new Guid("{AC1AF2EC-B5E5-4188-92C2-7ECCCE783090}");

  public override string AuthorName => "Robert TelteRa & Associates";

  public override string AuthorContact => "http://www.transform-components.example";
}
