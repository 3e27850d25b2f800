// Stand-in for DevExpress.Utils.MVVM's fluent API: binds properties of a view's controls (or bar items) to the view
// model's properties (both ways where the control tells of its changes by a "<Property>Changed" event), runs view
// model methods as commands on a click, calls triggers when a view model property changes and turns a control's
// event into a command or into a view model property's value.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace DevExpress.Utils.MVVM
{
  public class MVVMContextFluentAPI<TViewModel> where TViewModel : class
  {
    private readonly MVVMContext context;

    public MVVMContextFluentAPI(MVVMContext context)
    {
      this.context = context;
    }

    public TViewModel ViewModel
    {
      get { return context.GetViewModel<TViewModel>(); }
    }

    /// <summary>Keeps the target's property equal to the view model's, and the view model's equal to the target's
    /// where the target tells of its changes.</summary>
    public void SetBinding<TTarget, TValue>(TTarget target, Expression<Func<TTarget, TValue>> targetProperty, Expression<Func<TViewModel, TValue>> sourceProperty)
    {
      PropertyInfo targetInfo = GetProperty(targetProperty.Body);
      PropertyInfo sourceInfo = GetProperty(sourceProperty.Body);
      bool updating = false;
      Func<TViewModel, TValue> read = sourceProperty.Compile();
      Action update = () =>
      {
        updating = true;
        try
        {
          targetInfo.SetValue(target, read(ViewModel), null);
        }
        finally
        {
          updating = false;
        }
      };
      WhenChanged(sourceInfo.Name, update);
      update();
      EventInfo changed = typeof(TTarget).GetEvent(targetInfo.Name + "Changed");
      if (changed == null || !sourceInfo.CanWrite || changed.EventHandlerType != typeof(EventHandler))
        return;
      changed.AddEventHandler(target, new EventHandler(delegate
      {
        if (!updating)
          sourceInfo.SetValue(ViewModel, targetInfo.GetValue(target, null), null);
      }));
    }

    /// <summary>Keeps the target's property equal to the view model's value passed through convert (a cast when
    /// null), and, with convertBack and where the target tells of its changes, the view model's value equal to the
    /// target's passed back.</summary>
    public void SetBinding<TTarget, TTargetValue, TSourceValue>(TTarget target, Expression<Func<TTarget, TTargetValue>> targetProperty, Expression<Func<TViewModel, TSourceValue>> sourceProperty, Func<TSourceValue, TTargetValue> convert, Func<TTargetValue, TSourceValue> convertBack = null)
    {
      PropertyInfo targetInfo = GetProperty(targetProperty.Body);
      PropertyInfo sourceInfo = GetProperty(sourceProperty.Body);
      Func<TViewModel, TSourceValue> read = sourceProperty.Compile();
      bool updating = false;
      Action update = () =>
      {
        updating = true;
        try
        {
          TSourceValue value = read(ViewModel);
          targetInfo.SetValue(target, convert != null ? convert(value) : (object)value, null);
        }
        finally
        {
          updating = false;
        }
      };
      WhenChanged(sourceInfo.Name, update);
      update();
      EventInfo changed = typeof(TTarget).GetEvent(targetInfo.Name + "Changed");
      if (convertBack == null && convert != null || changed == null || !sourceInfo.CanWrite || changed.EventHandlerType != typeof(EventHandler))
        return;
      changed.AddEventHandler(target, new EventHandler(delegate
      {
        if (updating)
          return;
        object value = targetInfo.GetValue(target, null);
        sourceInfo.SetValue(ViewModel, convertBack != null ? convertBack((TTargetValue)value) : value, null);
      }));
    }

    /// <summary>Calls action with the property's value each time the view model tells that it changed.</summary>
    public void SetTrigger<TValue>(Expression<Func<TViewModel, TValue>> property, Action<TValue> action)
    {
      Func<TViewModel, TValue> read = property.Compile();
      WhenChanged(GetProperty(property.Body).Name, () => action(read(ViewModel)));
    }

    /// <summary>Runs the view model's method when the target (a control, a bar item, an editor button) is clicked; a
    /// method with a parameter gets what queryParameter answers. A "Can" method of the same name that answers false
    /// keeps the command from running.</summary>
    public void BindCommand(object target, Expression<Action<TViewModel>> command, Expression<Func<TViewModel, object>> queryParameter = null)
    {
      MethodInfo method = ((MethodCallExpression)command.Body).Method;
      Func<TViewModel, object> parameter = queryParameter == null ? null : queryParameter.Compile();
      EventInfo click = target.GetType().GetEvent("ItemClick") ?? target.GetType().GetEvent("Click");
      Action run = () => Execute(method, parameter);
      click.AddEventHandler(target, CreateHandler(click.EventHandlerType, run));
    }

    /// <summary>The control's event, to be turned into a command or a view model property's value.</summary>
    public MVVMContextFluentEventAPI<TViewModel, EventArgs> WithEvent(object source, string eventName)
    {
      return new MVVMContextFluentEventAPI<TViewModel, EventArgs>(this, source, eventName);
    }

    public MVVMContextFluentEventAPI<TViewModel, TEventArgs> WithEvent<TEventArgs>(object source, string eventName) where TEventArgs : EventArgs
    {
      return new MVVMContextFluentEventAPI<TViewModel, TEventArgs>(this, source, eventName);
    }

    internal void Execute(MethodInfo method, Func<TViewModel, object> parameter)
    {
      TViewModel viewModel = ViewModel;
      ParameterInfo[] parameters = method.GetParameters();
      object[] arguments = parameters.Length == 0 ? new object[0] : new object[] { parameter == null ? null : parameter(viewModel) };
      MethodInfo canExecute = viewModel.GetType().GetMethod("Can" + method.Name, BindingFlags.Public | BindingFlags.Instance, null, Array.ConvertAll(parameters, p => p.ParameterType), null);
      if (canExecute != null && canExecute.ReturnType == typeof(bool) && !(bool)canExecute.Invoke(viewModel, arguments))
        return;
      method.Invoke(viewModel, arguments);
    }

    internal static Delegate CreateHandler(Type handlerType, Action action)
    {
      ParameterInfo[] parameters = handlerType.GetMethod("Invoke").GetParameters();
      ParameterExpression[] arguments = Array.ConvertAll(parameters, p => Expression.Parameter(p.ParameterType, p.Name));
      return Expression.Lambda(handlerType, Expression.Invoke(Expression.Constant(action)), arguments).Compile();
    }

    internal static Delegate CreateHandler<TEventArgs>(Type handlerType, Action<TEventArgs> action)
    {
      ParameterInfo[] parameters = handlerType.GetMethod("Invoke").GetParameters();
      ParameterExpression[] arguments = Array.ConvertAll(parameters, p => Expression.Parameter(p.ParameterType, p.Name));
      return Expression.Lambda(handlerType, Expression.Invoke(Expression.Constant(action), Expression.Convert(arguments[1], typeof(TEventArgs))), arguments).Compile();
    }

    internal static PropertyInfo GetProperty(Expression body)
    {
      UnaryExpression convert = body as UnaryExpression;
      MemberExpression member = (MemberExpression)(convert != null ? convert.Operand : body);
      return (PropertyInfo)member.Member;
    }

    private void WhenChanged(string propertyName, Action action)
    {
      INotifyPropertyChanged notify = ViewModel as INotifyPropertyChanged;
      if (notify == null)
        return;
      notify.PropertyChanged += (sender, e) =>
      {
        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName)
          action();
      };
    }
  }

  public class MVVMContextFluentEventAPI<TViewModel, TEventArgs> where TViewModel : class where TEventArgs : EventArgs
  {
    private readonly MVVMContextFluentAPI<TViewModel> api;
    private readonly object source;
    private readonly EventInfo eventInfo;

    public MVVMContextFluentEventAPI(MVVMContextFluentAPI<TViewModel> api, object source, string eventName)
    {
      this.api = api;
      this.source = source;
      eventInfo = source.GetType().GetEvent(eventName);
    }

    /// <summary>Runs the view model's method each time the event is raised.</summary>
    public void EventToCommand(Expression<Action<TViewModel>> command)
    {
      MethodInfo method = ((MethodCallExpression)command.Body).Method;
      eventInfo.AddEventHandler(source, MVVMContextFluentAPI<TViewModel>.CreateHandler(eventInfo.EventHandlerType, () => api.Execute(method, null)));
    }

    /// <summary>Sets the view model's property to what convert makes of the event's arguments each time it is raised.</summary>
    public void SetBinding<TValue>(Expression<Func<TViewModel, TValue>> property, Func<TEventArgs, TValue> convert)
    {
      PropertyInfo info = MVVMContextFluentAPI<TViewModel>.GetProperty(property.Body);
      eventInfo.AddEventHandler(source, MVVMContextFluentAPI<TViewModel>.CreateHandler<TEventArgs>(eventInfo.EventHandlerType, e => info.SetValue(api.ViewModel, convert(e), null)));
    }
  }
}
