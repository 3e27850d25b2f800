namespace Devart.SytaTor
{
  /// <summary>A document's "Data" view: it takes the executed result sets, as a grid or as text.</summary>
  public interface IDataView : IDataConsumer
  {
    bool IsTextMode { get; set; }
  }
}
