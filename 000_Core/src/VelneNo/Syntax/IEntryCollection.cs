using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A scheme's list of highlighting styles (EntryCollection implements it): AddEntry()/a3f()
  /// append a new style owned by the scheme, InsertEntry() inserts one, FindEntry() finds one by
  /// name and EntryAt()/a3i() give the style at an index.
  /// </summary>
  public interface IEntryCollection : IList
  {
    IEntry AddEntry();

    IEntry a3f();

    IEntry InsertEntry(int index);

    IEntry FindEntry(string value);

    IEntry EntryAt(int index);

    IEntry a3i(int index);
  }
}
