/*
 * Two commands that log in and log out through LicenseUtils' cloud login and logout calls, turning
 * each call's true or false result into Success or Failure.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;

namespace Commands.Commands
{
  public class LoginCommand : Rhino.Commands.Command
  {
    public LoginCommand()
    {
      // Each construction overwrites the static field, so Instance returns the most recently
      // created command.
      _instance = this;
    }

    private static LoginCommand _instance;

    ///<summary>The only instance of the LoginCommand command.</summary>
    public static LoginCommand Instance
    {
      get { return _instance; }
    }

    public override string EnglishName => LOC.COMMANDNAME("Login");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The boolean from LicenseUtils is the only outcome checked.
      bool success = LicenseUtils.LoginToCloudZoo();
      if (!success)
      {
        return Result.Failure;
      }
      return Result.Success;
    }
  }

  public class LogoutCommand : Rhino.Commands.Command
  {
    public LogoutCommand()
    {
      // Same pattern as LoginCommand: Instance reflects the last constructed LogoutCommand.
      _instance = this;
    }

    private static LogoutCommand _instance;

    ///<summary>The only instance of the LogoutCommand command.</summary>
    public static LogoutCommand Instance
    {
      get { return _instance; }
    }

    public override string EnglishName => LOC.COMMANDNAME("Logout");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      bool success = LicenseUtils.LogoutOfCloudZoo();
      if (!success)
      {
        return Result.Failure;
      }
      return Result.Success;
    }
  }
}
