/*
 * Three commands control the camera icon for the active view. The main command offers Show, Hide
 * and Toggle options, with a prompt worded by the icon's current visibility; the two hidden
 * commands show or hide the icon directly without prompting. Showing passes the active view to
 * EnableCameraIcon and hiding passes null, and each change is followed by a redraw so it appears
 * at once.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.Commands
{
    public class CameraCommand : Command
    {
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("Camera"); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // rc stays Failure only when there is no active view; otherwise it becomes the option
            // getter's result.
            Result rc = Result.Failure;
            Rhino.Display.RhinoView view = doc.Views.ActiveView;
            if (null != view)
            {
                GetOption go = new GetOption();
                // AddOption returns each option's index, which is compared below against the
                // chosen option to find which one was picked.
                int show = go.AddOption(Localization.LocalizeCommandOptionName("Show", 134));
                int hide = go.AddOption(Localization.LocalizeCommandOptionName("Hide", 135));
                int toggle = go.AddOption(Localization.LocalizeCommandOptionName("Toggle", 136));
                go.SetCommandPrompt(doc.Views.IsCameraIconVisible(null)
                    ? Localization.LocalizeString("Camera object is visible. New value", 127)
                    : Localization.LocalizeString("Camera object is hidden. New value", 128));
                go.Get();
                rc = go.CommandResult();
                if (rc == Result.Success)
                {
                    // Pressing Enter or giving other non-option input ends with the getter's
                    // result and changes nothing.
                    if (go.Result() == Rhino.Input.GetResult.Option)
                    {
                        CommandLineOption option = go.Option();
                        if (null != option)
                        {
                            bool show_icon = false;
                            bool hide_icon = false;

                            if (option.Index == show)
                                show_icon = true;
                            else if (option.Index == hide)
                                hide_icon = true;
                            else if (option.Index == toggle)
                            {
                                // Toggle reads the icon's visibility at the moment of the choice
                                // and sets the opposite.
                                if (doc.Views.IsCameraIconVisible(null))
                                    hide_icon = true;
                                else
                                    show_icon = true;
                            }

                            if (show_icon)
                            {
                                doc.Views.EnableCameraIcon(view);
                                doc.Views.Redraw();
                                // With fewer than two standard views there is no other view in
                                // which the icon can be seen, so the user is told to add one.
                                if (doc.Views.GetStandardRhinoViews().Length < 2)
                                    RhinoApp.Write(Localization.LocalizeString("You will need to create another view to see the camera icon for this view.\n", 129));
                            }
                            else if (hide_icon)
                            {
                                doc.Views.EnableCameraIcon(null);
                                doc.Views.Redraw();
                            }
                        }
                    }
                }
            }
            else
                RhinoApp.WriteLine(Localization.LocalizeString("No active view for camera.", 130));
            return rc;
        }
    }

    /// <summary>
    /// Hidden from command lists; turns the icon on for the active view without prompting, and
    /// fails when there is no active view.
    /// </summary>
    [CommandStyle(Style.Hidden)]
    public class ShowCameraCommand : Command
    {
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("ShowCamera"); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Result rc = Result.Success;
            Rhino.Display.RhinoView view = doc.Views.ActiveView;
            if (null != view)
            {
                doc.Views.EnableCameraIcon(view);
                doc.Views.Redraw();
                RhinoApp.Write(Localization.LocalizeString("Camera icon is on.  Use the HideCamera command to turn it off.\n", 131));
                if (doc.Views.GetStandardRhinoViews().Length < 2)
                    RhinoApp.Write(Localization.LocalizeString("You will need to create another view to see the camera icon for this view.\n", 132));
            }
            else
            {
                RhinoApp.WriteLine(Localization.LocalizeString("No active view for show camera.", 133));
                rc = Result.Failure;
            }
            return rc;
        }
    }

    /// <summary>
    /// Hidden command that turns the icon off; it needs no active view and always reports success.
    /// </summary>
    [CommandStyle(Style.Hidden)]
    public class HideCameraCommand : Command
    {
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("HideCamera"); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            doc.Views.EnableCameraIcon(null);
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
