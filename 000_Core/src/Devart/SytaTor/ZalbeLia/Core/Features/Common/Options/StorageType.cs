namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Options
{
    /// <summary>Where an option group's storage keeps its values: a file, the registry or the cloud.</summary>
    public enum StorageType
    {
        File,
        Registry,
        Cloud
    }
}
