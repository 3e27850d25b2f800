using Devart.Shell;

/// <summary>
/// The product info's trial notice and its hidden-string accessor.
/// </summary>
internal static class b3
{
  /// <summary>
  /// Shows the trial notice when the days left are within the given count.
  /// </summary>
  public static void a(IProductInfo productInfo, int days, int status)
  {
    TimedProductDialog.ShowProductDialog(productInfo, days, status);
  }

  /// <summary>
  /// Hidden-string accessor: answers a value made from its argument alone.
  /// </summary>
  public static string a(string value)
  {
    return value;
  }
}
