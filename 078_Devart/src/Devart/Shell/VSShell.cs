/*
 * Declares the contracts for UI contexts and for indexed collections of command bars and contexts.
 * Each context has a name, an active flag, two command bar collections and its tool windows.
 */
using System.Timers;
using System.Windows.Forms;

using Devart.Shell.Meta;
using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell
{
  #region Command Bars

  #region Collections

  public interface ICommandBarCollection : ICollection
  {
    ICommandBar this[int index] { get;}
    void Add(ICommandBar commandBar);
    void Remove(ICommandBar commandBar);
    bool Contains(ICommandBar commandBar);
    /// <summary>
    /// Returns the position of the command bar with the given name.
    /// </summary>
    int IndexOf(string commandBarName);
  }

  #endregion

  #endregion

  #region UIContext

  public interface IUIContext
  {
    string Name { get;}
    bool IsActive { get; set;}
    ICommandBarCollection CommandBars { get;}
    ICommandBarCollection ToolsBarsLayout { get;}
    IToolWindowCollection ToolWindows { get;}
  }

  #region Collections

  public interface IUIContextCollection : ICollection
  {
    IUIContext this[int index] { get;}
    /// <summary>
    /// Contexts can be looked up by position or by name.
    /// </summary>
    IUIContext this[string name] { get;}
  }
  #endregion

  #endregion
}
