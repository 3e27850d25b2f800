using System;

namespace Devart.SytaTor
{
  /// <summary>The control that asks for the parameter values of a procedure or query.</summary>
  public interface IParametersControl
  {
    /// <summary>Set when the control shows the values that a run gave back (output parameters).</summary>
    bool AfterExecute { get; set; }
  }
}
