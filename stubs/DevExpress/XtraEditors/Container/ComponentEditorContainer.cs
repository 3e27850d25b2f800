// Stand-in for the DevExpress.XtraEditors.Container ComponentEditorContainer: a component that holds editors' settings
// (repository items) for the editors it shows, and the tool tip controller of its editors (the bar manager is one).
using System.ComponentModel;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Container
{
  public class ComponentEditorContainer : Component
  {
    private readonly DevExpress.XtraGrid.RepositoryItemCollection repositoryItems = new DevExpress.XtraGrid.RepositoryItemCollection();

    /// <summary>The editors' settings (repository items) that the container's editors use.</summary>
    public DevExpress.XtraGrid.RepositoryItemCollection RepositoryItems
    {
      get { return repositoryItems; }
    }

    public ToolTipController ToolTipController { get; set; }

    public ToolTipController GetToolTipController()
    {
      return ToolTipController ?? ToolTipController.DefaultController;
    }
  }
}
