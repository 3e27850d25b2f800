namespace Devart.SytaTor
{
  /// <summary>A document view that shows code completion: the document's command turns it on or off.</summary>
  public interface ICodeComplitionSupport
  {
    void ChangeState();
  }
}
