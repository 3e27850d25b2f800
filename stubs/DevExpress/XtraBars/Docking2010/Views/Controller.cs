// Stand-in for the controller of a DevExpress.XtraBars.Docking2010 view (IBaseViewController, BaseViewController)
// and the commands of its document menu (BaseViewControllerCommand): activate, close, float and dock documents,
// and build the context menu from the commands of a document.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010.Customization;

namespace DevExpress.XtraBars.Docking2010.Views
{
  public interface IBaseViewController
  {
    BaseView View { get; }

    DocumentManager Manager { get; }

    BaseDocument AddDocument(Control control);

    bool RemoveDocument(BaseDocument document);

    bool Activate(BaseDocument document);

    bool Close(BaseDocument document);

    bool CloseAll();

    bool CloseAllButThis(BaseDocument document);

    bool Float(BaseDocument document);

    bool Float(BaseDocument document, Point floatLocation);

    bool Dock(BaseDocument document);

    void ShowWindowsDialog();

    void ResetLayout();

    BaseViewControllerCommand[] GetCommands(BaseDocument document);

    void ShowContextMenu(BaseDocument document, Point point);
  }

  public class BaseViewController : IBaseViewController
  {
    private readonly BaseView view;

    public BaseViewController(BaseView view)
    {
      this.view = view;
    }

    public BaseView View
    {
      get { return view; }
    }

    public DocumentManager Manager
    {
      get { return view.Manager; }
    }

    public virtual BaseDocument AddDocument(Control control)
    {
      return view.AddDocumentCore(control);
    }

    public virtual bool RemoveDocument(BaseDocument document)
    {
      if (document == null || !view.Documents.Contains(document))
        return false;
      view.RemoveDocumentCore(document, false);
      return true;
    }

    public virtual bool Activate(BaseDocument document)
    {
      if (document == null || !view.Documents.Contains(document) || !document.Properties.CanActivate)
        return false;
      if (document.IsFloating && document.Form != null)
        document.Form.Activate();
      view.SetActiveDocument(document);
      Control control = document.Control;
      if (control != null && control.CanFocus && !control.ContainsFocus)
        control.Focus();
      return true;
    }

    public virtual bool Close(BaseDocument document)
    {
      if (document == null || !document.Properties.CanClose)
        return false;
      return view.CloseDocumentCore(document, true);
    }

    /// <summary>Closes the document; raiseClosing false closes it without asking DocumentClosing.</summary>
    public bool Close(BaseDocument document, bool raiseClosing)
    {
      return view.CloseDocumentCore(document, raiseClosing);
    }

    public virtual bool CloseAll()
    {
      bool result = true;
      foreach (BaseDocument document in view.Documents.ToArray())
        result &= Close(document);
      return result;
    }

    public virtual bool CloseAllButThis(BaseDocument document)
    {
      bool result = true;
      foreach (BaseDocument other in view.Documents.ToArray())
        if (other != document)
          result &= Close(other);
      return result;
    }

    public virtual bool Float(BaseDocument document)
    {
      return Float(document, Cursor.Position);
    }

    public virtual bool Float(BaseDocument document, Point floatLocation)
    {
      if (document == null || document.IsFloating || !document.Properties.CanFloat || !view.Documents.Contains(document))
        return false;
      view.FloatDocumentCore(document, floatLocation);
      return true;
    }

    public virtual bool Dock(BaseDocument document)
    {
      if (document == null || !document.IsFloating)
        return false;
      view.DockDocumentCore(document);
      return true;
    }

    public virtual void ShowWindowsDialog()
    {
    }

    public virtual void ResetLayout()
    {
    }

    public BaseViewControllerCommand[] GetCommands(BaseDocument document)
    {
      List<BaseViewControllerCommand> commands = new List<BaseViewControllerCommand>();
      GetCommandsCore(document, commands);
      return commands.ToArray();
    }

    protected virtual void GetCommandsCore(BaseDocument document, IList<BaseViewControllerCommand> commands)
    {
      if (document == null)
        return;
      commands.Add(BaseViewControllerCommand.Close);
      commands.Add(BaseViewControllerCommand.CloseAllButThis);
      commands.Add(BaseViewControllerCommand.CloseAll);
      if (document.IsFloating)
        commands.Add(BaseViewControllerCommand.Dock);
      else
        commands.Add(BaseViewControllerCommand.Float);
    }

    protected virtual BaseViewControllerMenu CreateContextMenu()
    {
      return new BaseViewControllerMenu(this);
    }

    internal BaseViewControllerMenu CreateDocumentMenu(BaseDocument document)
    {
      BaseViewControllerMenu menu = CreateContextMenu();
      foreach (BaseViewControllerCommand command in GetCommands(document))
        menu.Add(command, document);
      return menu;
    }

    public void ShowContextMenu(BaseDocument document, Point point)
    {
      Control control = document != null && document.Container != null && document.Container.Parent != null ? document.Container.Parent : (Manager == null ? null : (Control)Manager.Host);
      if (control != null)
        view.ShowContextMenu(document, control, control.PointToClient(point));
    }
  }

  /// <summary>A command of a view's document menu.</summary>
  public abstract class BaseViewControllerCommand
  {
    /// <summary>Places a command in a named group of the menu.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = false)]
    public class CommandGroupAttribute : Attribute
    {
      public CommandGroupAttribute(string name)
      {
        Name = name;
      }

      public string Name { get; private set; }

      public int Order { get; set; }

      public int Index { get; set; }
    }

    public static readonly BaseViewControllerCommand Close = new DelegateCommand(DocumentManagerStringId.CommandClose, (c, d) => c.Close(d));
    public static readonly BaseViewControllerCommand CloseAll = new DelegateCommand(DocumentManagerStringId.CommandCloseAll, (c, d) => c.CloseAll());
    public static readonly BaseViewControllerCommand CloseAllButThis = new DelegateCommand(DocumentManagerStringId.CommandCloseAllButThis, (c, d) => c.CloseAllButThis(d));
    public static readonly BaseViewControllerCommand Float = new DelegateCommand(DocumentManagerStringId.CommandFloat, (c, d) => c.Float(d));
    public static readonly BaseViewControllerCommand Dock = new DelegateCommand(DocumentManagerStringId.CommandDock, (c, d) => c.Dock(d));

    protected BaseViewControllerCommand()
    {
    }

    protected virtual DocumentManagerStringId ID
    {
      get { return DocumentManagerStringId.CommandClose; }
    }

    public virtual string Caption
    {
      get { return DocumentManagerLocalizer.GetString(ID); }
    }

    public virtual Image Image
    {
      get { return null; }
    }

    /// <summary>The group the command is shown in, from its CommandGroup attribute.</summary>
    public CommandGroupAttribute Group
    {
      get { return (CommandGroupAttribute)GetType().GetCustomAttributes(typeof(CommandGroupAttribute), true).FirstOrDefault(); }
    }

    public bool CanExecute(object parameter)
    {
      return CanExecuteCore(parameter);
    }

    public void Execute(IBaseViewController controller, object parameter)
    {
      if (CanExecute(parameter))
        ExecuteCore(controller, parameter);
    }

    protected virtual bool CanExecuteCore(object parameter)
    {
      return true;
    }

    protected abstract void ExecuteCore(IBaseViewController controller, object parameter);

    private sealed class DelegateCommand : BaseViewControllerCommand
    {
      private readonly DocumentManagerStringId id;
      private readonly Action<IBaseViewController, BaseDocument> action;

      public DelegateCommand(DocumentManagerStringId id, Action<IBaseViewController, BaseDocument> action)
      {
        this.id = id;
        this.action = action;
      }

      protected override DocumentManagerStringId ID
      {
        get { return id; }
      }

      protected override bool CanExecuteCore(object parameter)
      {
        return parameter is BaseDocument || id == DocumentManagerStringId.CommandCloseAll;
      }

      protected override void ExecuteCore(IBaseViewController controller, object parameter)
      {
        action(controller, parameter as BaseDocument);
      }
    }
  }
}
