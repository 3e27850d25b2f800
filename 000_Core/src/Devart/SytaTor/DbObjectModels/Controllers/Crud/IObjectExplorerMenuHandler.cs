namespace Devart.SytaTor.DbObjectModels.Controllers.Crud
{
    /// <summary>
    /// The code completion engine's IObjectExplorerMenuHandler, as its callers use it.
    /// </summary>
    public interface IObjectExplorerMenuHandler
    {
        IDbExplorerMenuItem AddSubMenuItem(IDbExplorerMenuItem parentMenuItem, Devart.Shell.ICommand command); void AddSeparator(IDbExplorerMenuItem parentMenuItem);
    }
}
