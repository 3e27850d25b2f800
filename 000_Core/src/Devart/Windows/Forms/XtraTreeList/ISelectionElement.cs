namespace Devart.Windows.Forms.XtraTreeList
{
  /// <summary>An element of a tree list: its node's data record.</summary>
  public interface ISelectionElement
  {
    object Data { get; }
  }
}
