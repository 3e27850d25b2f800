namespace Devart.SytaTor.DbObjectModels.Controllers.Crud
{
    /// <summary>
    /// The code completion engine's IObjectExplorerMenuHandler, as its callers use it.
    /// </summary>
    public interface IObjectExplorerMenuHandler
    {
        IDbExplorerMenuItem AddSubMenuItem(IDbExplorerMenuItem parentMenuItem, Devart.Shell.ICommand command); void AddSeparator(IDbExplorerMenuItem parentMenuItem);
        IDbExplorerMenuItem AddMenuItem(string caption, System.Drawing.Image image, Devart.SytaTor.Integration.Interfaces.NodeType nodeType, System.EventHandler handler); IDbExplorerMenuItem AddSubMenuItem(IDbExplorerMenuItem parentMenuItem, string caption, System.Drawing.Image image, System.EventHandler handler); void Start();
        IDbExplorerMenuItem AddSubMenuItem(IDbExplorerMenuItem parentMenuItem, string caption, System.Drawing.Image image, System.EventHandler handler, UpdateMenuEventHandler updateHandler); void RemoveSubMenuItems(IDbExplorerMenuItem parentMenuItem);
    }
}
