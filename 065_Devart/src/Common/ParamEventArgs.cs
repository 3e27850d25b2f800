using System;

namespace Devart.Common {
  /// <summary>
  /// EventArgs helper
  /// <code>
  /// event EventHandler&lt;ParamEventArgs&lt;ClassName&gt;&gt; ClassNameSaving;
  /// void OnClassNameSaving(ClassName param) {
  ///   if (ClassNameSaving != null)
  ///     ClassNameSaving(this, ParamEventArgs.From(param));
  /// }
  /// </code>
  /// </summary>
  public static class ParamEventArgs {
    /// <summary>
    /// Lets the compiler infer TParam from the argument, so an event can be raised without naming
    /// the generic type.
    /// </summary>
    public static ParamEventArgs<TParam> From<TParam>(TParam param) {
      return new ParamEventArgs<TParam>(param);
    }
    public static ParamEventArgs<TParam1, TParam2> From<TParam1, TParam2>(TParam1 param1, TParam2 param2) {
      return new ParamEventArgs<TParam1, TParam2>(param1, param2);
    }
  }

  /// <summary>
  /// EventArgs helper
  /// <code>
  /// event EventHandler&lt;ParamEventArgs&lt;ClassName&gt;&gt; ClassNameSaving;
  /// void OnClassNameSaving(ClassName param) {
  ///   if (ClassNameSaving != null)
  ///     ClassNameSaving(this, ParamEventArgs.From(param));
  /// }
  /// </code>
  /// </summary>
  public class ParamEventArgs<T> : EventArgs {
    /// <summary>
    /// The field is readonly, so a handler can read the value but cannot reassign it for the other
    /// subscribers of the same event.
    /// </summary>
    public readonly T Param;
    public ParamEventArgs(T param) {
      Param = param;
    }
  }

  /// <summary>
  /// EventArgs helper
  /// <code>
  /// event EventHandler&lt;ParamEventArgs&lt;ClassName&gt;&gt; ClassNameSaving;
  /// void OnClassNameSaving(ClassName param1, int param2) {
  ///   if (ClassNameSaving != null)
  ///     ClassNameSaving(this, ParamEventArgs.From(param1, param2));
  /// }
  /// </code>
  /// </summary>
  public class ParamEventArgs<TParam1, TParam2> : EventArgs {
    /// <summary>
    /// Both values are fixed when the args object is built, the same as Param in the single-value
    /// form.
    /// </summary>
    public readonly TParam1 Param1;
    public readonly TParam2 Param2;
    public ParamEventArgs(TParam1 param1, TParam2 param2) {
      Param1 = param1;
      Param2 = param2;
    }
  }
}
