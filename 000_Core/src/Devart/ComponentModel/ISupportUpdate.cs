namespace Devart.ComponentModel
{
  /// <summary>
  /// A model whose changes can be batched: between BeginUpdate and the last EndUpdate it is updating.
  /// </summary>
  public interface ISupportUpdate
  {
    bool IsUpdating { get; }

    void BeginUpdate();

    void EndUpdate();
  }
}
