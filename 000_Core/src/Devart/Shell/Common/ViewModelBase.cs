using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Devart.Shell.Common
{
  /// <summary>
  /// A view model that tells its views which of its properties changed (044's progress items and tasks, the option
  /// profiles' dialogs).
  /// </summary>
  public abstract class ViewModelBase : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>Tells that each of the properties changed.</summary>
    protected void OnPropertyChanged(params string[] propertyNames)
    {
      foreach (string propertyName in propertyNames)
        OnPropertyChanged(propertyName);
    }

    protected void OnPropertyChanged<T>(Expression<Func<T>> property) { OnPropertyChanged(((MemberExpression)property.Body).Member.Name); }

    protected void RaisePropertyChanged(string propertyName)
    {
      OnPropertyChanged(propertyName);
    }

    /// <summary>Stores a new value of the calling property in its field and tells of the change; false when the value is the same.</summary>
    protected bool SetPropertyValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
      if (EqualityComparer<T>.Default.Equals(field, value))
        return false;
      field = value;
      OnPropertyChanged(propertyName);
      return true;
    }

    /// <summary>Stores a new value of the calling property in the property that the expression names (of another
    /// object) and tells of the change; false when the value is the same.</summary>
    protected bool SetPropertyValue<T>(Expression<Func<T>> storage, T value, [CallerMemberName] string propertyName = null)
    {
      MemberExpression member = (MemberExpression)storage.Body;
      object target = member.Expression == null ? null : Expression.Lambda(member.Expression).Compile().DynamicInvoke();
      PropertyInfo property = member.Member as PropertyInfo;
      T current = property != null ? (T)property.GetValue(target, null) : (T)((FieldInfo)member.Member).GetValue(target);
      if (EqualityComparer<T>.Default.Equals(current, value))
        return false;
      if (property != null)
        property.SetValue(target, value, null);
      else
        ((FieldInfo)member.Member).SetValue(target, value);
      OnPropertyChanged(propertyName);
      return true;
    }
  }
}
