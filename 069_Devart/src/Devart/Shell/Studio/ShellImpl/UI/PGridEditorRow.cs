/*
 * Extends the vertical-grid property control so that each editor row it creates uses XtraRow
 * properties. PropertyGridControl creates PGridEditorRow, which in turn creates XtraRow. XtraRow
 * exposes the row's caption and tooltip text, which the base class offers only to subclasses.
 */
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;

namespace Devart.Shell.Studio.ShellImpl.UI
{
  #region Internal Types

  #region XtraRow

  internal class XtraRow : PGridRowProperties
  {
    #region Methods

    public string GetCaptionText()
    {
      return GetTextCaption();
    }

    public string GetToolTipText()
    {
      return GetTextToolTip();
    }

    #endregion Methods
  }

  #endregion XtraRow


  #region PGridEditorRow

  internal class PGridEditorRow : DevExpress.XtraVerticalGrid.Rows.PGridEditorRow
  {
    #region RowProperties overrides

    protected override RowProperties CreateRowProperties()
    {
      return new XtraRow();
    }

    #endregion RowProperties overrides
  }

  #endregion PGridEditorRow


  #region PropertyGridControl

  internal class PropertyGridControl : DevExpress.XtraVerticalGrid.PropertyGridControl
  {
    #region BaseRow overrides

    public override BaseRow CreateEditorRow()
    {
      return new PGridEditorRow();
    }

    #endregion BaseRow overrides
  }

  #endregion PropertyGridControl

  #endregion Internal Types
}
