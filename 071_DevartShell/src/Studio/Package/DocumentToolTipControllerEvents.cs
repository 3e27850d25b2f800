/*
 * Builds the tooltip shown over document tabs from the text of the tab's document presentation.
 */
using Devart.Shell;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace Devart.Shell.Studio.Package {
  internal class DocumentToolTipControllerEvents: StubToolTipControllerEvents {
    public DocumentToolTipControllerEvents() {
    }
    /// <summary>
    /// Changes the tooltip only when the tab's Document.Tag is a WindowWrapper holding an
    /// IDocumentPresentation, and otherwise leaves e untouched. Returns false on every path.
    /// </summary>
    public bool OnBeforeShow(ToolTipControllerShowEventArgs e) {
      var info = e.SelectedObject as IDocumentInfo;
      if(info != null) {
        var wrapper = info.Document.Tag as WindowWrapper;
        if(wrapper != null) {
          var document = wrapper.Document as IDocumentPresentation;
          if(document != null) {
            if(e.SuperTip == null) {
              e.SuperTip = new SuperToolTip();
            }
            e.SuperTip.MaxWidth = 1200;
            e.SuperTip.AllowHtmlText = DefaultBoolean.True;
            // Clearing stops a reused SuperTip from gathering items over repeated shows.
            e.SuperTip.Items.Clear();
            // If the text does not parse into a model, it is shown as one plain item, still with
            // HTML allowed.
            var model = Shell.UI.Decoration.TooltipModel.FromString(document.Tooltip);
            if(model != null) {
              model.ConfigureSupertip(e.SuperTip);
            }
            else {
              ToolTipItem item = new ToolTipItem();
              item.Text = document.Tooltip;
              e.SuperTip.Items.Add(item);
            }
            // The tab's image settings are copied onto the first item, so the tooltip shows the
            // same icon as the tab.
            var notepadItem = (ToolTipItem)e.SuperTip.Items[0];
            notepadItem.ImageOptions.Image = info.Document.ImageOptions.Image;
            notepadItem.ImageOptions.ImageIndex = info.Document.ImageOptions.ImageIndex;
            notepadItem.ImageOptions.Images = info.Document.ImageOptions.Images;
          }
        }
      }
      return false;
    }
  }
}
