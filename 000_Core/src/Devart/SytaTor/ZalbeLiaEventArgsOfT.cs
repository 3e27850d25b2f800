namespace Devart.SytaTor
{
  /// <summary>
  /// An editor event that carries a value (the typed char, the scroll, the chosen completion item).
  /// </summary>
  public class ZalbeLiaEventArgs<T> : ZalbeLiaEventArgs
  {
    public ZalbeLiaEventArgs(T data, string eventId)
      : base(eventId)
    {
      Data = data;
    }

    public T Data { get; private set; }
  }
}
