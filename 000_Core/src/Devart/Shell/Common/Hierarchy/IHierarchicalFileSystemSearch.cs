namespace Devart.Shell.Common.Hierarchy
{
    /// <summary>
    /// The code completion engine's IHierarchicalFileSystemSearch, as its callers use it.
    /// </summary>
    public interface IHierarchicalFileSystemSearch
    {
    }
}
