using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Options
{
    /// <summary>Tells the kind of an option storage (IObjectStorage) by its class.</summary>
    public static class ObjectStorageExtensions
    {
        public static StorageType GetStorageType(this IObjectStorage storage)
        {
            return storage is RegistryStorage ? StorageType.Registry : StorageType.File;
        }
    }
}
