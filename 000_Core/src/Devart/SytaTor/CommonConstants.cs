namespace Devart.SytaTor
{
  /// <summary>The studio's limits that its editions apply.</summary>
  public static class CommonConstants
  {
    /// <summary>The tables a query may hold in the query builder of an edition with the "QueryBuilderObjectNumbersLimit"
    /// feature; no file of the tree gives the number, so it is the studio's own.</summary>
    public const int QueryBuilderObjectNumbersLimit = 5;
  }
}
