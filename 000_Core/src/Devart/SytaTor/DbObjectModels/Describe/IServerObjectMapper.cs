namespace Devart.SytaTor.DbObjectModels.Describe
{
  /// <summary>
  /// The mapper that reads models from a server through a provider's readers.
  /// </summary>
  public interface IServerObjectMapper : IObjectMapper
  {
    IServerReaderProvider ReaderProvider { get; set; }
  }
}
