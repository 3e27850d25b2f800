namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IDataTypeInfo, as its callers use it.
    /// </summary>
    public interface IDataTypeInfo
    {
    }
}
