namespace Devart.SytaTor.DbObjectModels.Controllers.Crud
{
    /// <summary>
    /// The code completion engine's IObjectExplorerMenuHandler, as its callers use it.
    /// </summary>
    public interface IObjectExplorerMenuHandler
    {
    }
}
