using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace Devart.Shell.Studio
{
  /// <summary>
  /// The view of the main window's document manager: the documents' hosts as tabs, with the
  /// document selector (Ctrl+Tab list) on and each document showing its form's icon.
  /// </summary>
  internal class StudioWidgetView : TabbedView
  {
    public StudioWidgetView()
    {
      Initialize();
    }

    public StudioWidgetView(IContainer container)
      : base(container)
    {
      Initialize();
    }

    private void Initialize()
    {
      UseDocumentSelector = DefaultBoolean.True;
      DocumentProperties.UseFormIconAsDocumentImage = true;
    }
  }
}
