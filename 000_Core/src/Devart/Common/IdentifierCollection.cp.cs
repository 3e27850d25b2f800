namespace Devart.Common
{
  /// <summary>The list's gap map under the name the select statement uses (cu.f().a()).</summary>
  internal sealed partial class IdentifierCollection
  {
    private cp owner;

    internal cp a()
    {
      if (owner == null)
        owner = new cp(GetSpanMap());
      return owner;
    }

    /// <summary>Empties the list for a new parse, without recording gaps.</summary>
    internal void InnerListClear()
    {
      InnerList.Clear();
      a().c().Clear();
    }
  }
}
