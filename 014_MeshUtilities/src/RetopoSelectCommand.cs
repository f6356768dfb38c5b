namespace MeshUtilities
{
  using Rhino;
  using Rhino.Commands;
  using Rhino.DocObjects;
  using Rhino.Geometry;
  using Rhino.Input;
  using Rhino.Input.Custom;

  public class RetopoSelectCommand : Rhino.Commands.Command
    {
      // you must never create an instance of this class
      public RetopoSelectCommand()
      {
        // Rhino creates the command once when loading the plug-in, so the last constructed object
        // is what Instance returns.
        _instance = this;
      }

      // the single instance of this command
      private static RetopoSelectCommand _instance;
      public static RetopoSelectCommand Instance
      {
          get { return _instance; }
      }

      ///<summary>The command name as it appears on the Rhino command line.</summary>
      public override string EnglishName
      {
        get { return MeshUtilitiesPlugIn.CommandNamePrefix + "AutoPullSelect"; }
      }

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        // Without a valid license the command stops before any selection prompt.
        if (!ELBETOLicenseCheck.CheckLicense())
          return Result.Cancel;

        // A result other than Success leaves the snap flag as it was.
        Result result = RetopoSettings.SelectRetopoObjects(doc, mode, true, false); // select objects for the retopo snapping and store for future use
        if (result != Result.Success)
          return result;
 
        // Snapping is turned on only after the target objects have been chosen.
        RetopoSettings.Instance.RetopoSnapEnabled = true; // snapping should now automatically be enabled

        return Result.Success;
      }
   }
}
