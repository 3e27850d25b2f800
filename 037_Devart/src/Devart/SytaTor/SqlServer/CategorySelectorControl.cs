/*
 * Specializes the shared category selector control by fixing its provider id to the SQL one.
 */
namespace Devart.SytaTor.SqlServer
{
  using Devart.Data.SqlServer;
  using Devart.SytaTor;
  using Devart.Shell;
  using Devart.Shell.Controls;

  internal class CategorySelectorControl : Devart.SytaTor.Controls.CategorySelectorControl
  {
    /// <summary>
    /// Takes no arguments, so the base constructor always gets Constants.SqlProviderId.
    /// </summary>
    public CategorySelectorControl()
      : base( Constants.SqlProviderId )
    {
    }
  }
}
