/*
 * Base for view models that implement INotifyPropertyChanged, with setters that compare before
 * storing so that unchanged values raise nothing. Every notification for a name that starts with
 * an uppercase letter is sent twice, once as given and once with a lowercase first letter.
 * Property names come either from the calling member through CallerMemberName or from a lambda
 * such as () => Name, which ExtractPropertyName validates. The Point3d setters update one
 * coordinate in place and reject NaN by re-raising the property change later on the Eto UI loop.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Rhino.Geometry;

namespace RhinoWindows.ViewModels
{
  public abstract class NotificationObject : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void RaisePropertyChanged(string propertyName)
    {
      // Copying the event to a local keeps the null check and both calls on the same delegate
      // list.
      var handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName)); 
        if (!string.IsNullOrEmpty(propertyName) && char.IsUpper(propertyName[0]))
        {
          string firstLetter = propertyName.Substring(0, 1);
          string restOfName = propertyName.Substring(1);
          // For example, "Width" is sent again as "width", while a name that is already lowercase,
          // null or empty is sent only once.
          propertyName = firstLetter.ToLower() + restOfName;
          // we need to raise also lowercase to hit the databinding, seems to be a problem in Eto
          handler(this, new PropertyChangedEventArgs(propertyName));
        }
      }
    }

    protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
    {
      string propertyName = ExtractPropertyName(propertyExpression);
      RaisePropertyChanged(propertyName);
    }

    public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
    {
      if (propertyExpression == null)
      {
        throw new ArgumentNullException("propertyExpression");
      }
      var memberExpression = propertyExpression.Body as MemberExpression;
      if (memberExpression == null)
      {
        throw new ArgumentException("The expression is not a member access expression.", "propertyExpression");
      }

      var property = memberExpression.Member as PropertyInfo;
      if (property == null)
      {
        throw new ArgumentException("The member access expression does not access a property.", "propertyExpression");
      }
      var getMethod = property.GetGetMethod(true);
      // GetGetMethod(true) also returns non-public getters, so properties with a private getter
      // are accepted here.
      if (getMethod.IsStatic)
      {
        throw new ArgumentException("The referenced property is a static property.", "propertyExpression");
      }

      return memberExpression.Member.Name;
    }

    protected bool SetProperty<T>(T value, ref T member, [CallerMemberName] string propertyName = null)
    {
      // This is the static object.Equals, so two nulls count as equal and value types are compared
      // by value.
      if (Equals(member, value))
        return false;
      member = value;
      RaisePropertyChanged(propertyName);
      return true;
    }

    protected bool SetPropertyX(double value, ref Point3d member, [CallerMemberName] string propertyName = null)
    {
      // NaN is checked first because value == member.X is always false for NaN and would let it be
      // stored. Equality is exact, so 1.0 against 1.0000001 still counts as a change and raises.
      if (double.IsNaN(value))
      {
        RaiseInvalidPropertyValue(propertyName); 
        return false;
      }
      if (value == member.X) 
        return false;

      member.X = value;
      RaisePropertyChanged(propertyName);
      return true;
    }

    protected bool SetPropertyY(double value, ref Point3d member, [CallerMemberName] string propertyName = null)
    {
      if (double.IsNaN(value))
      {
        RaiseInvalidPropertyValue(propertyName);
        return false;
      }
      if (value == member.Y)
        return false;

      member.Y = value;
      RaisePropertyChanged(propertyName);
      return true;
    }


    protected bool SetPropertyZ(double value, ref Point3d member, [CallerMemberName] string propertyName = null)
    {
      if (double.IsNaN(value))
      {
        RaiseInvalidPropertyValue(propertyName);
        return false;
      }
      if (value == member.Z)
        return false;

      member.Z = value;
      RaisePropertyChanged(propertyName);
      return true;
    }

    protected void RaiseInvalidPropertyValue<T>(Expression<Func<T>> propertyExpression)
    {
      string propertyName = ExtractPropertyName(propertyExpression);
      RaiseInvalidPropertyValue(propertyName);
    }

    private void RaiseInvalidPropertyValue(string propertyName)
    {
      // The notification is posted rather than raised directly, so bindings re-read the unchanged
      // stored value after the current call returns and the control goes back to it.
      Eto.Forms.Application.Instance.AsyncInvoke(() => RaisePropertyChanged(propertyName)); 
    }

  }
}
