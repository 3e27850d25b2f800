using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Common;

namespace Devart.Shell
{
  /// <summary>
  /// Base of the controls that tool windows host. It knows its tool window, gives the window its
  /// preferred floating size, takes part in command routing (its own handlers, then the active
  /// inner target) and names its help keyword, UI context and shortcut context.
  /// </summary>
  [DesignerCategory("UserControl")]
  public class ToolWindowControl : UserControl, IToolWindowControl, ICommandTarget
  {
    protected readonly CommandTargetHelper commandHelper = new CommandTargetHelper();
    private IToolWindow window;
    private Size floatingSize = Size.Empty;
    private IHelpContext helpContext;

    public ToolWindowControl()
    {
    }

    #region Events

    public event EventHandler FloatingSizeChanged;

    /// <summary>Raised when the control gets the focus, so that its window becomes active.</summary>
    public event EventHandler Activated;

    #endregion

    #region Properties

    /// <summary>The tool window that hosts the control; set by the window.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IToolWindow Window
    {
      get { return this.window; }
      set { this.window = value; }
    }

    /// <summary>The size the window takes when it floats; empty when the control has no preference.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual Size FloatingSize
    {
      get { return this.floatingSize; }
      set
      {
        if (this.floatingSize == value)
          return;
        this.floatingSize = value;
        this.OnFloatingSizeChanged();
      }
    }

    /// <summary>The help keyword of the window (F1).</summary>
    [DefaultValue(null)]
    public string HelpKeyword { get; set; }

    /// <summary>The window's help context (F1), made empty when first asked for.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual IHelpContext HelpContext
    {
      get { return this.helpContext ?? (this.helpContext = ServiceManager.Help == null ? null : ServiceManager.Help.CreateEmptyHelpContext()); }
      set { this.helpContext = value; }
    }

    /// <summary>The UI context that is active while the window is.</summary>
    [Browsable(false)]
    public virtual string UIContext
    {
      get { return null; }
    }

    /// <summary>The shortcut context whose key bindings apply while the window is active.</summary>
    [Browsable(false)]
    public virtual string ShortcutContext
    {
      get { return this.commandHelper.ShortcutContext; }
    }

    /// <summary>Whether the control is seen: it and its parents are visible, and so is its window.</summary>
    [Browsable(false)]
    public virtual bool IsOnScreen
    {
      get { return this.Visible && (this.window == null || this.window.Visible); }
    }

    /// <summary>
    /// The window's command routing: its handlers, and the filters (an inner editor) that are asked
    /// before them.
    /// </summary>
    protected CommandTargetHelper CommandHelper
    {
      get { return this.commandHelper; }
    }

    /// <summary>Whether Tab moves the focus to the next control; false leaves Tab to the control itself.</summary>
    protected virtual bool CanProcessTab
    {
      get { return true; }
    }

    /// <summary>An inner control that gets the commands the window's own handlers do not take, or null.</summary>
    protected virtual ICommandTarget ActiveCommandTarget
    {
      get { return null; }
    }

    #endregion

    #region Tool window notifications

    public virtual void OnToolWindowActivated()
    {
    }

    /// <summary>Asked before the window closes; false keeps it open.</summary>
    public virtual bool OnToolWindowClosing()
    {
      return true;
    }

    public virtual void OnToolWindowClosed()
    {
    }

    /// <summary>Called when the shell's visual style changed, to update colors that the skin does not.</summary>
    protected virtual void OnDefaultStyleChanged(IVisualStyleService service)
    {
      this.Invalidate(true);
    }

    protected override void OnEnter(EventArgs e)
    {
      base.OnEnter(e);
      EventHandler handler = this.Activated;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
      if ((keyData & Keys.KeyCode) == Keys.Tab && (keyData & (Keys.Control | Keys.Alt)) == 0 && !this.CanProcessTab)
        return false;
      return base.ProcessDialogKey(keyData);
    }

    protected virtual void OnFloatingSizeChanged()
    {
      EventHandler handler = this.FloatingSizeChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    #endregion

    #region ICommandTarget

    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
    {
      this.commandHelper.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
    }

    /// <summary>Updates a command: the window's own handlers first, then the active inner target.</summary>
    public virtual CommandStatus UpdateCommand(ICommand command, object instance)
    {
      CommandStatus status = this.commandHelper.UpdateCommand(command, instance);
      if (status == CommandStatus.StatusNotSupported || status == CommandStatus.StatusNotHandled)
      {
        ICommandTarget target = this.ActiveCommandTarget;
        if (target != null && !ReferenceEquals(target, this))
          return target.UpdateCommand(command, instance);
      }
      return status;
    }

    /// <summary>Carries out a command: the window's own handlers first, then the active inner target.</summary>
    public virtual CommandStatus InvokeCommand(ICommand command, object instance)
    {
      CommandStatus status = this.commandHelper.InvokeCommand(command, instance);
      if (status == CommandStatus.StatusNotSupported || status == CommandStatus.StatusNotHandled)
      {
        ICommandTarget target = this.ActiveCommandTarget;
        if (target != null && !ReferenceEquals(target, this))
          return target.InvokeCommand(command, instance);
      }
      return status;
    }

    #endregion

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        this.window = null;
        this.commandHelper.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
