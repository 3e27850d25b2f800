using System.Collections;

namespace Devart.Common
{
  /// <summary>
  /// SpanMap under the obfuscated names that the name lists and the select statement use
  /// (ObjectNameCollection.Owner, IdentifierCollection.a(), cu.b(cp, ...)): a(index) records the gap
  /// that removing the item at index leaves, b() is the list's own span (where the list stands in
  /// the text: the select statement patches a list in place when it has one; marked when the last
  /// item is removed), c() the recorded gaps, d() the
  /// list's name and e() clears the name. The gaps themselves are SpanMap's.
  /// </summary>
  internal sealed class cp
  {
    private readonly SpanMap map;

    public cp(IList items, string name)
      : this(new SpanMap(items, name))
    {
    }

    internal cp(SpanMap map)
    {
      this.map = map;
    }

    internal IList Items
    {
      get { return map.GetItems(); }
    }

    internal void a(int index)
    {
      map.AddGap(index);
    }

    internal TextSpan b()
    {
      return map.GetScratch();
    }

    internal IList c()
    {
      return map.GetSpans();
    }

    internal string d()
    {
      return map.GetName();
    }

    internal void e()
    {
      map.ClearName();
    }
  }
}
