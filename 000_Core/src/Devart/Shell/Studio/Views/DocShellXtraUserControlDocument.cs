using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace Devart.Shell.Studio.Views
{
  /// <summary>
  /// The tab of the studio's tabbed view that holds a document window's user control; 071
  /// Studio/Views/TabbedViewRegistrator creates one for every document from the view's document
  /// properties.
  /// </summary>
  internal class DocShellXtraUserControlDocument : Document
  {
    public DocShellXtraUserControlDocument(IDocumentProperties properties)
      : base(properties)
    {
    }
  }
}
