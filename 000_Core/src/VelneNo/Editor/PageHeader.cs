namespace VelneNo.Editor
{
  /// <summary>
  /// A printed page's header band as 077 builds it (new PageHeader { CenterText = ... }, then
  /// edit.Printing.Header = it): a free-standing <see cref="PageBand"/>, which is the project's
  /// <see cref="HeaderFooterInfo"/>.
  /// </summary>
  internal class PageHeader : PageBand
  {
    public PageHeader()
    {
    }
  }
}
