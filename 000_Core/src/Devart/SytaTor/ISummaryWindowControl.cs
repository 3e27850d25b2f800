namespace Devart.SytaTor
{
  /// <summary>The summary window's control: the kind of summary it shows.</summary>
  public interface ISummaryWindowControl
  {
    SummaryTypes GetCurrentType();

    void SetCurrentType(SummaryTypes value);
  }
}
