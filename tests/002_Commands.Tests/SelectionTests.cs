/*
 * Tests the isolate, isolate-lock, user-text selection and camera-icon commands by scripting them
 * and reading back hidden, locked and selected state. Points placed along the x axis serve as the
 * objects. Selected reports which of the given ids are selected, in the order given. The SelKey
 * test makes keys unique with GUIDs because the shared document still holds objects from other
 * tests.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using static CommandsTests;

public class SelectionTests
{
  static Guid Point(double x) => Doc.Objects.AddPoint(new Point3d(x, 0, 0));

  /// <summary>
  /// The keyValues are read as key and value pairs, so the array length must be even, or
  /// keyValues[i + 1] goes out of range.
  /// </summary>
  static Guid Point(double x, string name, params string[] keyValues)
  {
    var attributes = new ObjectAttributes { Name = name };
    for (var i = 0; i < keyValues.Length; i += 2)
      attributes.SetUserString(keyValues[i], keyValues[i + 1]);
    return Doc.Objects.AddPoint(new Point3d(x, 0, 0), attributes);
  }

  static RhinoObject Find(Guid id) => Doc.Objects.FindId(id);

  /// <summary>
  /// IsSelected gives a count greater than zero for a selected object, and the order of among is
  /// kept.
  /// </summary>
  static Guid[] Selected(params Guid[] among) => among.Where(id => Find(id).IsSelected(false) > 0).ToArray();

  [Fact]
  public void IsolateHidesTheOtherObjectsAndUnisolateShowsOnlyThoseItHid()
  {
    Guid kept = Point(1), other = Point(2), hiddenBefore = Point(3);
    // Hiding this point first checks that Unisolate shows only what Isolate hid.
    Doc.Objects.Hide(hiddenBefore, true);
    // The angle-bracketed id picks the object at the prompt, because nothing is preselected after
    // SelNone.
    RhinoApp.RunScript($"_SelNone _-Isolate <{kept}> Enter", false);
    Assert.False(Find(kept).IsHidden);
    Assert.True(Find(other).IsHidden);
    // Picked, not preselected: the pick is not left selected.
    Assert.Empty(Selected(kept, other));
    RhinoApp.RunScript("_Unisolate", false);
    Assert.False(Find(other).IsHidden);
    // Unisolate leaves the point hidden before Isolate still hidden.
    Assert.True(Find(hiddenBefore).IsHidden);
    Doc.Objects.Show(hiddenBefore, true);

    // Preselected objects stay selected.
    RhinoApp.RunScript("_SelNone", false);
    Find(kept).Select(true);
    // Isolate takes the preselected point without prompting.
    RhinoApp.RunScript("_-Isolate", false);
    Assert.True(Find(other).IsHidden);
    Assert.Equal(new[] { kept }, Selected(kept, other));
    RhinoApp.RunScript("_SelNone _Unisolate", false);
    Assert.False(Find(other).IsHidden);
  }

  [Fact]
  public void IsolateLockLocksTheOtherObjectsAndUnisolateLockUnlocksThem()
  {
    Guid kept = Point(1), other = Point(2);
    RhinoApp.RunScript($"_SelNone _-IsolateLock <{kept}> Enter", false);
    Assert.False(Find(kept).IsLocked);
    Assert.True(Find(other).IsLocked);
    Assert.False(Find(other).IsHidden);
    RhinoApp.RunScript("_UnisolateLock", false);
    Assert.False(Find(other).IsLocked);
  }

  [Fact]
  public void IsolatingEverythingIsRefused()
  {
    Point(1);
    Point(2);
    RhinoApp.RunScript("_SelNone", false);
    // Every selectable object is selected, so nothing is left to hide or lock.
    var all = Doc.Objects.Where(o => o.IsSelectable()).ToList();
    all.ForEach(o => o.Select(true));
    Assert.Contains("Unable to isolate, all objects were selected.", Printed("_-Isolate"));
    Assert.Contains("Unable to isolate lock, all objects were selected.", Printed("_-IsolateLock"));
    Assert.DoesNotContain(all, o => o.IsHidden || o.IsLocked);
    RhinoApp.RunScript("_SelNone", false);
  }

  [Fact]
  public void SelKeySelKeyValueAndSelValueMatchUserTextAndItsFields()
  {
    // Keys and values of their own, apart from what other tests put in the document.
    var part = "part" + Guid.NewGuid().ToString("N");
    var label = "label" + Guid.NewGuid().ToString("N");
    var name = "bolt" + Guid.NewGuid().ToString("N");
    var plain = Point(1, null, part, "A7");
    var other = Point(2, null, part, "B2");
    // The value is a text field, and for this object it evaluates to the object's name.
    var field = Point(3, name, label, "%<ObjectName()>%");
    // This point carries the name but no user text, so value searches must not match it.
    var none = Point(4, name);
    var all = new[] { plain, other, field, none };

    RhinoApp.RunScript($"_SelNone _SelKey {part}", false);
    Assert.Equal(new[] { plain, other }, Selected(all));
    RhinoApp.RunScript($"_SelNone _SelKeyValue {part} A7", false);
    Assert.Equal(new[] { plain }, Selected(all));
    // A value that is a text field matches what the field evaluates to for the object.
    RhinoApp.RunScript($"_SelNone _SelKeyValue {label} {name}", false);
    Assert.Equal(new[] { field }, Selected(all));
    RhinoApp.RunScript($"_SelNone _SelValue {name}", false);
    Assert.Equal(new[] { field }, Selected(all));
    // B2 is the value on the other point only, so exactly one object is selected.
    Assert.Contains("1 object added to selection.", Printed($"_SelNone _SelValue B2"));
    Assert.Equal(new[] { other }, Selected(all));
    Assert.Contains("0 objects added to selection.", Printed($"_SelNone _SelKey none{part}"));
    RhinoApp.RunScript("_SelNone", false);
  }

  [Fact]
  public void CameraShowsHidesAndTogglesTheActiveViewsCameraIcon()
  {
    var views = Doc.Views;
    // HideCamera first makes Camera Show an actual change. The printed note comes with it, yet the
    // icon is still shown.
    Assert.Contains("You will need to create another view", Printed("_HideCamera _-Camera Show"));
    Assert.True(views.IsCameraIconVisible(views.ActiveView));
    // Each Toggle flips the icon's visibility from its last state.
    RhinoApp.RunScript("_-Camera Toggle", false);
    Assert.False(views.IsCameraIconVisible(null));
    RhinoApp.RunScript("_-Camera Toggle", false);
    Assert.True(views.IsCameraIconVisible(null));
    RhinoApp.RunScript("_-Camera Hide", false);
    Assert.False(views.IsCameraIconVisible(null));
    Assert.Contains("Camera icon is on.", Printed("_ShowCamera"));
    Assert.True(views.IsCameraIconVisible(null));
    RhinoApp.RunScript("_HideCamera", false);
    Assert.False(views.IsCameraIconVisible(null));
  }
}
