namespace Devart.Common
{
  /// <summary>The list's gap map under the name the select statement uses (cu.g().a()).</summary>
  internal sealed partial class ObjectNameCollection
  {
    internal cp a()
    {
      return new cp(Owner);
    }

    /// <summary>Empties the list for a new parse, without recording gaps.</summary>
    internal void InnerListClear()
    {
      InnerList.Clear();
      a().c().Clear();
    }
  }
}
