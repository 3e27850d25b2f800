namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// One entry of a ProcessingState's item list (022's DevartSytaTorZalbeLiaPackage.cs). No file
  /// reads an entry's members, so it holds none.
  /// </summary>
  internal class ProcessingItem
  {
  }
}
