using System;

using Devart.Shell.Common;

namespace Devart.SytaTor.Integration
{
  /// <summary>
  /// Command for executing comparison.
  /// </summary>
  internal class ExecuteCompareCommand : CommandBase
  {
    #region Private fields

    /// <summary>
    /// Comparison method.
    /// </summary>
    private Action compareMethod;

    #endregion

    #region .ctor

    /// <summary>
    /// Creates new instance of <see cref="ExecuteCompareCommand"/> class.
    /// </summary>
    /// <param name="compareMethod">Comparison method.</param>
    public ExecuteCompareCommand(Action compareMethod)
    {
      this.compareMethod = compareMethod;
    }


    #endregion


    #region CommandBase members

    /// <summary>
    /// Executes comparison method.
    /// </summary>
    /// <param name="parameter"></param>
    public override void Execute(object parameter)
    {
      base.Execute(parameter);

      // Runs after the base Execute. The delegate is invoked without a null check, so the
      // constructor must be given a non-null method.
      this.compareMethod();
    }

    #endregion
  }
}
