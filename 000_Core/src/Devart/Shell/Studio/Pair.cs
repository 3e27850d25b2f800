namespace Devart.Shell.Studio
{
  /// <summary>
  /// Two values sent together as the data of an analytics event (070 ErrorReportForm and 071 StudioToolbarFormPainter pass
  /// whether the report is sent and its id with a tracked exception). They are properties, as the analytics service reads an
  /// event's data through its properties.
  /// </summary>
  public sealed class Pair<TFirst, TSecond>
  {
    public Pair(TFirst first, TSecond second)
    {
      First = first;
      Second = second;
    }

    public TFirst First { get; private set; }

    public TSecond Second { get; private set; }

    public override string ToString()
    {
      return string.Format("First: {0}, Second: {1}", First, Second);
    }
  }
}
