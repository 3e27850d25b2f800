namespace DevExpress.XtraEditors
{
    using System;
    using DevExpress.XtraEditors.Popup;
    using System.Windows.Forms;
    using System.ComponentModel;
    using DevExpress.XtraEditors.Controls;

    /// <summary>
    /// Defines a custom TreeListLookUpEdit control that can keep its dropdown list open and requests refreshing of its data source.
    /// </summary>
    [ToolboxItem(true)]
    public class CustomTreeListLookUpEdit : TreeListLookUpEdit
    {
        /// <summary>
        /// Represents the backspace character.
        /// </summary>
        const char backSpaceChar = '\b';

        /// <summary>
        /// Gets or sets a value that specifies whether to close the control's dropdown list when a value is selected.
        /// </summary>
        public bool CanClosePopup { get; set; } = true;

        /// <summary>
        /// Initializes static members.
        /// </summary>
        static CustomTreeListLookUpEdit()
        {
            // Registration runs from this class too, so that creating the control alone is enough
            // to make the custom repository item known.
            CustomRepositoryItemTreeListLookUpEdit.RegisterCustomGridLookUpEdit();
        }

        /// <summary>
        /// Initializes a new instance of the CustomTreeListLookUpEdit class.
        /// </summary>
        public CustomTreeListLookUpEdit()
        {
        }

        /// <summary>
        /// Gets the name that identifies the corresponding editor.
        /// </summary>
        public override string EditorTypeName
        {
            get
            {
                // This returns the same name as the repository item; a mismatch would make the
                // editor look up the wrong repository item type.
                return CustomRepositoryItemTreeListLookUpEdit.CustomTreeListLookUpEditName;
            }
        }

        /// <summary>
        /// Does nothing. Designed to be overridden in derived classes to provide a way to find and highlight the focused row in a dropdown control.
        /// </summary>
        /// <param name="itemIndex">An integer value, specifying the row's index.</param>
        protected override void FindUpdatePopupSelectedItem(int itemIndex)
        {
        }

        #region Redefined properties

        /// <summary>
        /// Gets the object that stores the settings of a CustomTreeListLookUpEdit control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new CustomRepositoryItemTreeListLookUpEdit Properties
        {
            // This is null when the base Properties is not a
            // CustomRepositoryItemTreeListLookUpEdit, because "as" yields null on a type mismatch.
            get { return base.Properties as CustomRepositoryItemTreeListLookUpEdit; }

        }

        #endregion Redefined properties

        #region Forbidden closing dropdown list
        /// <summary>
        /// Determines whether the specified action caused the control's dropdown list to close.
        /// </summary>
        /// <param name="closeMode">Indicates an action that caused the control's dropdown list to close.</param>
        /// <returns>True, if the specified action caused the dropdown list to close;
        /// false, if the action is to be ignored.</returns>
        protected override bool IsAcceptCloseMode(PopupCloseMode closeMode)
        {
            // Only an explicit close is honored; any other close mode, such as a click outside the
            // form, leaves the dropdown open.
            switch (closeMode)
            {
                case PopupCloseMode.Normal:
                case PopupCloseMode.ButtonClick:
                case PopupCloseMode.Immediate:
                    return true;

                default:
                    return false;
            }
        }
        #endregion

        /// <summary>
        /// Provides interaction functionality with the control's dropdown list.
        /// </summary>
        /// <returns>An empty instance of the CustomTreeListLookUpEditPopupForm class.</returns>
        protected override DevExpress.XtraEditors.Popup.PopupBaseForm CreatePopupForm()
        {
            // The custom form carries the Enter handling that keeps the list open and the
            // conversion of typed text into a value.
            return new CustomTreeListLookUpEditPopupForm(this);
        }

        /// <summary> Processes auto search text. </summary>
        /// <param name="e"> Contains the event data. </param>
        protected override void ProcessAutoSearchChar(KeyPressEventArgs e)
        {
            // Backspace is left out of auto search, so deleting characters does not move the
            // focused row or refresh the search.
            if (e.KeyChar == backSpaceChar)
                return;
            base.ProcessAutoSearchChar(e);
        }

        /// <summary>
        /// Raises the RefreshDataSource event.
        /// </summary>
        public void OnRefreshDataSource()
        {
            if (RefreshDataSource != null)
            {
                // With no subscriber nothing happens, and the Enter key is then simply swallowed
                // while CanClosePopup is false.
                RefreshDataSource(this, EventArgs.Empty);
            }
        }

        /// <summary> Occurs when refreshing of the control's data source is requested. </summary>
        public event EventHandler RefreshDataSource;
    }
}
