namespace DevExpress.XtraEditors
{
    using DevExpress.XtraEditors.Registrator;
    using DevExpress.XtraEditors.Drawing;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraEditors.ViewInfo;
    using System.ComponentModel;

    /// <summary>
    /// Defines a custom repository item based on TreeListLookUpEdit that allows updating of edit values when enabling/disabling item filtering.
    /// </summary>
    [UserRepositoryItem("CustomTreeListLookUpEdit")]
    public class CustomRepositoryItemTreeListLookUpEdit : RepositoryItemTreeListLookUpEdit
    {
        #region Static Settings

        /// <summary>
        /// Stores the EditorTypeName and allows you to identify it in the related collections.
        /// </summary>
        public const string CustomTreeListLookUpEditName = "CustomTreeListLookUpEdit";

        /// <summary>
        /// Initializes static members.
        /// </summary>
        static CustomRepositoryItemTreeListLookUpEdit()
        {
            // Both this constructor and the one of CustomTreeListLookUpEdit call the registration,
            // so whichever type is touched first registers the editor; it is therefore added to
            // the registry once per static constructor that runs.
            RegisterCustomGridLookUpEdit();
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the CustomRepositoryItemTreeListLookUpEdit class.
        /// </summary>
        public CustomRepositoryItemTreeListLookUpEdit()
        {
            // Standard style is what lets QueryResultValue in the popup form turn typed text into
            // a new value, and it is what the helper also sets.
            this.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            // Auto-completion stays off so a typed name that partly matches an entry is not
            // silently replaced by that entry.
            this.AutoComplete = false;
        }

        /// <summary>
        /// Gets or sets a value that specifies the visibility of the editing field.
        /// </summary>
        [Browsable(false)]
        public override DevExpress.XtraEditors.Controls.TextEditStyles TextEditStyle { get => base.TextEditStyle; set => base.TextEditStyle = value; }

        /// <summary>
        /// Gets the name that identifies the corresponding editor.
        /// </summary>
        public override string EditorTypeName
        {
            get
            {
                // This name must be the same one used at registration, or the designer and the
                // repository cannot pair this item with its editor.
                return CustomTreeListLookUpEditName;
            }
        }

        #region Editor registration

        /// <summary> Registers a custom grid lookup editor. </summary>
        public static void RegisterCustomGridLookUpEdit()
        {
            // The editor, the repository item, the view info and the painter are tied to one name
            // here; changing any of these types means changing this entry as well.
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(CustomTreeListLookUpEditName, typeof(CustomTreeListLookUpEdit), typeof(CustomRepositoryItemTreeListLookUpEdit),
                typeof(TreeListLookUpEditBaseViewInfo), new ButtonEditPainter(), true));
        }

        #endregion

        #region Hidden code behind

        public bool RedirectOnProcessInputNewValue(string text, out object keyValue)
        {
            // Exposes the protected OnProcessInputNewValue so the popup form can turn typed text
            // into a key value when nothing in the list matched.
            return this.OnProcessInputNewValue(text, out keyValue);
        }

        #endregion
    }
}
