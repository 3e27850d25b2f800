namespace Devart.Shell.Analytics.Utils
{
  /// <summary>
  /// Three values sent together as the properties of an analytics event (Item1, Item2, Item3),
  /// for example a tool window's name, its seconds in use and its number of activations.
  /// </summary>
  public sealed class StatContainer<T1, T2, T3>
  {
    public StatContainer(T1 item1, T2 item2, T3 item3)
    {
      Item1 = item1;
      Item2 = item2;
      Item3 = item3;
    }

    public T1 Item1 { get; private set; }

    public T2 Item2 { get; private set; }

    public T3 Item3 { get; private set; }
  }
}
