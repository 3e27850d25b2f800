namespace DevExpress.XtraEditors
{
    using System.Windows.Forms;

    using DevExpress.XtraEditors.Popup;

    /// <summary>
    /// Defines the dropdown form of the TreeListLookUpEdit control that turns typed text into an edit value and can keep the dropdown open on Enter.
    /// </summary>
    public class CustomTreeListLookUpEditPopupForm : TreeListLookUpEditPopupForm
    {
        /// <summary>
        /// Initializes a new instance of the CustomTreeListLookUpEditPopupForm class.
        /// </summary>
        /// <param name="ownerEdit">The associated TreeListLookUpEdit control.</param>
        public CustomTreeListLookUpEditPopupForm(CustomTreeListLookUpEdit ownerEdit)
            : base(ownerEdit)
        {
        }

        /// <summary> Processes the corresponding keys. </summary>
        /// <param name="e"> A <see cref="System.Windows.Forms.KeyEventArgs"/> that contains the event data. </param>
        public override void ProcessKeyDown(KeyEventArgs e)
        {
            // When the owner is not a CustomTreeListLookUpEdit, ownerCtl is null and every key
            // goes to the base handling.
            CustomTreeListLookUpEdit ownerCtl = this.OwnerEdit as CustomTreeListLookUpEdit;

            // While CanClosePopup is false, Enter asks for a data refresh and is not passed on, so
            // the popup does not accept a value or close.
            if (e.KeyCode == Keys.Enter && ownerCtl != null && !ownerCtl.CanClosePopup)
            {
                ownerCtl.OnRefreshDataSource();
                return;
            }
            base.ProcessKeyDown(e);
        }

        /// <summary>
        /// When overridden in a derived class, gets the object to be returned as the result of the control's dropdown form.
        /// </summary>
        /// <returns>Custom implementation of the returned object.</returns>
        protected override object QueryResultValue()
        {
            // The base result is null when the text matches no row; only in that case is the typed
            // text offered as a new value.
            object result = base.QueryResultValue();
            object keyValue;
            // All of these must hold: standard text style, a non-empty search text, no base
            // result, and an accepted new value. The cast assumes the properties are the custom
            // repository item, otherwise it throws.
            if (this.Properties.TextEditStyle == DevExpress.XtraEditors.Controls.TextEditStyles.Standard
                && this.OwnerEdit.AutoSearchText != string.Empty && result == null
                && ((this.Properties as CustomRepositoryItemTreeListLookUpEdit)
                    .RedirectOnProcessInputNewValue(this.OwnerEdit.AutoSearchText, out keyValue)))
                result = keyValue;
            return result;
        }
    }
}
