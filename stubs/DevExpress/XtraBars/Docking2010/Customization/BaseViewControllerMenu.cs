// Stand-in for DevExpress.XtraBars.Docking2010.Customization: the context menus a view controller builds from its
// commands (a menu item per command, run against the controller with the document as parameter).
using System;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace DevExpress.XtraBars.Docking2010.Customization
{
  public class BaseViewControllerMenu : DXPopupMenu
  {
    private readonly IBaseViewController controller;

    public BaseViewControllerMenu(IBaseViewController controller)
    {
      this.controller = controller;
    }

    public IBaseViewController Controller
    {
      get { return controller; }
    }

    /// <summary>Adds a menu item that runs the command for the given document (or view).</summary>
    public void Add(BaseViewControllerCommand command, object parameter)
    {
      DXMenuItem item = CreateMenuItem(parameter, command);
      if (item == null)
        return;
      if (Items.Count > 0 && command.Group != null)
      {
        BaseViewControllerCommand.CommandGroupAttribute previous = null;
        BaseViewControllerMenuTag tag = Items[Items.Count - 1].Tag as BaseViewControllerMenuTag;
        if (tag != null)
          previous = tag.Command.Group;
        item.BeginGroup = previous == null || previous.Name != command.Group.Name;
      }
      Items.Add(item);
    }

    protected virtual DXMenuItem CreateMenuItem(object item, BaseViewControllerCommand command)
    {
      DXMenuItem menuItem = new DXMenuItem(command.Caption, OnItemClick, command.Image);
      menuItem.Tag = new BaseViewControllerMenuTag(controller, new BaseViewControllerMenuArgs(command, item));
      menuItem.Enabled = command.CanExecute(item);
      return menuItem;
    }

    protected virtual DXMenuCheckItem CreateMenuCheckItem(BaseDocument document, BaseViewControllerCommand command)
    {
      DXMenuCheckItem menuItem = new DXMenuCheckItem(command.Caption);
      menuItem.Image = command.Image;
      menuItem.Click += OnItemClick;
      menuItem.Tag = new BaseViewControllerMenuTag(controller, new BaseViewControllerMenuArgs(command, document));
      menuItem.Enabled = command.CanExecute(document);
      return menuItem;
    }

    private static void OnItemClick(object sender, EventArgs e)
    {
      DXMenuItem item = (DXMenuItem)sender;
      BaseViewControllerMenuTag tag = item.Tag as BaseViewControllerMenuTag;
      if (tag != null)
        tag.Execute();
    }
  }

  public class BaseViewControllerMenuArgs
  {
    public BaseViewControllerMenuArgs(BaseViewControllerCommand command, object parameter)
    {
      Command = command;
      Parameter = parameter;
    }

    public BaseViewControllerCommand Command { get; private set; }

    public object Parameter { get; private set; }
  }

  /// <summary>The tag of a controller menu item: the controller and the command with its parameter.</summary>
  public class BaseViewControllerMenuTag
  {
    public BaseViewControllerMenuTag(IBaseViewController controller, BaseViewControllerMenuArgs args)
    {
      Controller = controller;
      Args = args;
    }

    public IBaseViewController Controller { get; private set; }

    public BaseViewControllerMenuArgs Args { get; private set; }

    internal BaseViewControllerCommand Command
    {
      get { return Args.Command; }
    }

    public void Execute()
    {
      Args.Command.Execute(Controller, Args.Parameter);
    }
  }

  public class TabbedViewControllerMenu : BaseViewControllerMenu
  {
    public TabbedViewControllerMenu(ITabbedViewController controller)
      : base(controller)
    {
    }
  }
}
