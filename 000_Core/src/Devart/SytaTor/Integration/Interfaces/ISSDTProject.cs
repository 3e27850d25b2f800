namespace Devart.SytaTor.Integration.Interfaces
{
    /// <summary>
    /// The code completion engine's ISSDTProject, as its callers use it.
    /// </summary>
    public interface ISSDTProject
    {
    }
}
