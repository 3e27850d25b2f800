namespace Devart.SytaTor.DbObjectModels.Controllers.Crud
{
    /// <summary>
    /// The code completion engine's IDbExplorerMenuItem, as its callers use it.
    /// </summary>
    public interface IDbExplorerMenuItem
    {
    }
}
