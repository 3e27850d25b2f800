/*
 * Popup container editor that turns a press and release over its hyperlink area into a LinkClicked
 * event on its HyperlinkPopupItem properties. OnMouseDown asks the view info whether the press hit
 * the link, and OnMouseUp raises the event and clears the flag. While the flag is set, validation
 * reports as canceled.
 */
using System.Windows.Forms;
using App.Editors.Repository;

namespace App.Editors.Popup
{
    using Microsoft.VisualStudio.Shell;
    using DevExpress.LookAndFeel;
    using DevExpress.XtraEditors.Base;

    internal sealed class HyperlinkPopupEdit : DevExpress.XtraEditors.PopupContainerEdit
    {
        private bool linkPressed;

        protected override DevExpress.XtraEditors.Registrator.EditorClassInfo EditorClassInfo
        {
            get { return HyperlinkPopupItem.Info; }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            linkPressed = ((HyperlinkPopupEditViewInfo)ViewInfo).IsOverLink(e.Location);
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            try
            {
                if (linkPressed)
                {
                    ((HyperlinkPopupItem)Properties).RaiseLinkClicked();
                }
            }
            finally
            {
                // Cleared in finally, so a handler that throws cannot leave validation canceled.
                linkPressed = false;
            }
            base.OnMouseUp(e);
        }

        protected override bool GetValidationCanceled()
        {
            if (linkPressed)
            {
                return true;
            }
            return base.GetValidationCanceled();
        }
    }
}
