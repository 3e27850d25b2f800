namespace VelneNo.Syntax
{
  /// <summary>
  /// EntryCollection's accessor names: a3f() adds a style as AddEntry() does, a3i() reads one as
  /// EntryAt() does.
  /// </summary>
  internal partial class EntryCollection
  {
    IEntry IEntryCollection.a3f()
    {
      return this.AddEntry();
    }

    IEntry IEntryCollection.a3i(int index)
    {
      return this.EntryAt(index);
    }
  }
}
