namespace Devart.SytaTor.Integration.Interfaces
{
    /// <summary>
    /// The code completion engine's IQueryResultGridPlugin, as its callers use it.
    /// </summary>
    public interface IQueryResultGridPlugin
    {
    }
}
