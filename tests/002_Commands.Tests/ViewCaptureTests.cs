/*
 * Drives the view capture commands by script and through their dialog, then checks the format and
 * pixel size of the written images and of the clipboard image. Dialog choices and command-line
 * sizes carry over between runs. In two tests the second capture therefore gives only a file name
 * and inherits the size of the first.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Eto.Forms;
using Rhino.Runtime;
using Xunit;
using static CommandsTests;

public class ViewCaptureTests
{
  /// <summary>
  /// Each call makes a new GUID-named folder, so a file left by an earlier run can never satisfy
  /// File.Exists or Image.FromFile.
  /// </summary>
  static string TempFile(string name)
  {
    var folder = Path.Combine(Path.GetTempPath(), "viewcapture-tests", Guid.NewGuid().ToString("N"));
    Directory.CreateDirectory(folder);
    return Path.Combine(folder, name);
  }

  [Fact]
  public void ScriptedCaptureWritesTheFileInItsFormatAndSize()
  {
    var file = TempFile("capture.jpg");
    // The jpg extension picks the format, which RawFormat confirms below.
    Assert.Contains("Image successfully saved", Printed($"_-ViewCaptureToFile Unit=Pixels Scale=1 Width=400 Height=300 {file}"));
    using (var image = Image.FromFile(file))
    {
      Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg, image.RawFormat);
      Assert.Equal(new Size(400, 300), image.Size);
    }

    // Under a pixel wide, nothing is captured, and nothing is said to be saved.
    var none = TempFile("none.png");
    Assert.DoesNotContain("Image successfully saved", Printed($"_-ViewCaptureToFile Unit=Pixels Scale=1 Width=0.4 Height=300 {none}"));
    Assert.False(File.Exists(none));
  }

  [Fact]
  public void SizesInMillimetresAtTheDpiGiveThePixelsAndAreKeptForTheNextRun()
  {
    var first = TempFile("first.bmp");
    // 50.8 mm is 2 inches and 25.4 mm is 1 inch, so at 100 dpi the bmp is 200 by 100 pixels.
    Printed($"_-ViewCaptureToFile Unit=Millimeters Dpi=100 Width=50.8 Height=25.4 {first}");
    var second = Path.Combine(Path.GetDirectoryName(first), "second.png");
    // No size options are given, so this run reuses the last run's unit, dpi and size.
    Printed($"_-ViewCaptureToFile {second}");
    using (Image a = Image.FromFile(first), b = Image.FromFile(second))
    {
      Assert.Equal(System.Drawing.Imaging.ImageFormat.Bmp, a.RawFormat);
      Assert.Equal(new Size(200, 100), a.Size);
      Assert.Equal(new Size(200, 100), b.Size);
    }
  }

  [Fact]
  public void DialogChoicesAreKeptAndTheViewportSizeInCentimetresGivesBackItsPixels()
  {
    // Runs when the modal opens: it sets both lists, pushes the controls' values into their
    // bindings, then presses the default button to close the dialog.
    Action<Window> answer = w =>
    {
      // The resolution list (the viewport's size first) and the unit list (centimetres fourth), in the dialog's order.
      var lists = w.Children.OfType<DropDown>().Where(d => d.GetType().IsGenericType).ToList();
      lists[0].SelectedIndex = 0;
      lists[1].SelectedIndex = 3;
      w.UpdateBindings(BindingUpdateMode.Source);
      ((Dialog<Rhino.Commands.Result>)w).DefaultButton.PerformClick();
    };
    var file = TempFile("dialog.png");
    // Unsubscribed in finally so the dialogs of later tests aren't answered by this handler.
    EtoPlatform.ModalShowing += answer;
    try { Printed($"_ViewCaptureToFile {file}"); }
    finally { EtoPlatform.ModalShowing -= answer; }
    // The next run takes the viewport's size again, in centimetres at the dpi.
    var again = Path.Combine(Path.GetDirectoryName(file), "again.png");
    Printed($"_-ViewCaptureToFile {again}");
    using (Image a = Image.FromFile(file), b = Image.FromFile(again))
    {
      // Both are 800 by 600, the second after the size went through centimetres at the dpi and
      // back.
      Assert.Equal(new Size(800, 600), a.Size);
      Assert.Equal(new Size(800, 600), b.Size);
    }
  }

  [Fact]
  public void ClipboardCaptureLeavesTheImageOnTheClipboard()
  {
    // Cleared first so an image left from earlier can't pass the size check.
    new Clipboard().Clear();
    Printed("_-ViewCaptureToClipboard LockApectRatio=No Unit=Pixels Width=300 Height=150 Enter");
    Assert.Equal(new Eto.Drawing.Size(300, 150), new Clipboard().Image.Size);
  }
}
