namespace Devart.SytaTor.Integration.Interfaces
{
    /// <summary>
    /// The code completion engine's IShortcutRegistrator, as its callers use it.
    /// </summary>
    public interface IShortcutRegistrator
    {
    }
}
