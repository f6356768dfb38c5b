// Stand-in for the host's view model base (Rhino.UI.ViewModel): property change notification for Eto bindings, and
// the document's length units for the unit-parsing numeric controls.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Rhino.UI
{
  public class ViewModel : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Stores the value and raises PropertyChanged when it differs; true when it changed.</summary>
    protected bool SetProperty<T>(T value, ref T field, [CallerMemberName] string propertyName = null)
    {
      if (Equals(value, field))
        return false;
      field = value;
      RaisePropertyChanged(propertyName);
      return true;
    }

    protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    protected void RaisePropertyChanged<T>(Expression<Func<T>> property) =>
      RaisePropertyChanged((property.Body as MemberExpression)?.Member.Name);

    public UnitSystem UnitSystem { get; set; } = UnitSystem.Millimeters;
    public int DistanceDisplayPrecision { get; set; } = 3;

    /// <summary>Takes the document's length units and display precision.</summary>
    public void UnitsDistanceDisplayAndPrecisionFromDoc(RhinoDoc doc)
    {
      if (doc == null) return;
      UnitSystem = doc.ModelUnitSystem;
      DistanceDisplayPrecision = doc.DistanceDisplayPrecision;
    }
  }
}
