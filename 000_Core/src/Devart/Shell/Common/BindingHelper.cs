using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace Devart.Shell.Common
{
  /// <summary>
  /// Data binding of a control's property to a view model's property named by lambdas instead of strings, both ways,
  /// the view model updated as the control changes and the control as the view model tells of a change; and the name of
  /// a property a lambda reads.
  /// </summary>
  public static class BindingHelper
  {
    public static Binding Bind<TControl, TModel, TValue>(TControl control, Expression<Func<TControl, TValue>> controlProperty,
      TModel model, Expression<Func<TModel, TValue>> modelProperty)
      where TControl : Control
    {
      return Follow(control.DataBindings.Add(Path(controlProperty.Body), model, Path(modelProperty.Body), true, DataSourceUpdateMode.OnPropertyChanged), model);
    }

    /// <summary>Binds the control's property to the data member of the data source, formatted, updated as given.</summary>
    public static Binding Bind(this Control control, string propertyName, object dataSource, string dataMember, DataSourceUpdateMode updateMode)
    {
      return Follow(control.DataBindings.Add(propertyName, dataSource, dataMember, true, updateMode), dataSource);
    }

    /// <summary>
    /// Mono's bindings do not follow a model's INotifyPropertyChanged: the control reads the value again when the model
    /// tells of a change to it (so that, for example, a validation message set on the model reaches the editor).
    /// </summary>
    private static Binding Follow(Binding binding, object model)
    {
      var notifying = model as System.ComponentModel.INotifyPropertyChanged;
      if (notifying != null)
        notifying.PropertyChanged += (sender, e) =>
        {
          if (binding.IsBinding && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == binding.BindingMemberInfo.BindingField))
            binding.ReadValue();
        };
      return binding;
    }

    /// <summary>The name of the property (or field) that the lambda reads.</summary>
    public static string Name<T>(Expression<Func<T>> property)
    {
      return Member(property.Body).Member.Name;
    }

    /// <summary>The dotted path of members from the lambda's parameter to the property it reads.</summary>
    private static string Path(Expression body)
    {
      var names = new List<string>();
      for (MemberExpression member = Member(body); member != null; member = member.Expression as MemberExpression)
        names.Insert(0, member.Member.Name);
      return string.Join(".", names);
    }

    private static MemberExpression Member(Expression body)
    {
      UnaryExpression convert = body as UnaryExpression;
      return (MemberExpression)(convert != null ? convert.Operand : body);
    }
  }
}
