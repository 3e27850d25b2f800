using System;
using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>The SQL source of a code editor: the state of its script (database, quoting) and where its errors go.</summary>
  public interface IDbSource
  {
    /// <summary>The state at the start of the script.</summary>
    ISqlScriptState ScriptState { get; }

    /// <summary>The state of the script at the position, for the action.</summary>
    ISqlScriptState GetScriptState(Point position, TextAction action);

    IErrorProvider ErrorProvider { get; set; }
  }
}
