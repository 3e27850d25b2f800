/*
 * Exposes one read-write string property that names a requested schema.
 */
namespace Devart.SytaTor.UI.Interfaces
{
    public interface IDestinationSchemaObjectProvider
    {
        string RequestedSchema { get; set; }
    }
}
