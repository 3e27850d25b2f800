/*
 * Supplies the option-editor behaviour for the source-control option group. Both folder-root
 * options get a shared combo box whose dropdown never opens and whose single button launches a
 * folder browser, so the field acts as a text box with a browse button. Reads and writes go
 * straight through to the group. Every option is reported enabled and visible, and every value
 * change is accepted. Resource captions are returned only for the two folder options.
 */
namespace Devart.SytaTor.SourceControl
{
    using System;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using Devart.Shell;
    using Devart.Shell.Controls;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Devart.SytaTor;

    public class GlobalSourceControlOptionsController : IOptionGroupController, IOptionGroupEditorController
    {
        /// <summary>
        /// A single editor instance serves both folder options. Each event's sender identifies
        /// which field raised it.
        /// </summary>
        private RepositoryItemComboBox repositoryItemDialogEdit;

        public GlobalSourceControlOptionsController()
        {
            this.repositoryItemDialogEdit = new RepositoryItemComboBox();
            // The default buttons are removed so that the Close-style button added next is the
            // only one. Its click is handled by _ButtonClick, which opens the folder browser
            // instead of closing anything.
            this.repositoryItemDialogEdit.Buttons.Clear();
            this.repositoryItemDialogEdit.Buttons.Add(new EditorButton(ButtonPredefines.Close));
            // Standard style keeps the text editable, so a path can be typed by hand as well as
            // picked.
            this.repositoryItemDialogEdit.TextEditStyle = TextEditStyles.Standard;
            this.repositoryItemDialogEdit.ButtonClick += _ButtonClick;
            this.repositoryItemDialogEdit.QueryPopUp += new System.ComponentModel.CancelEventHandler(repositoryItemDialogEdit_QueryPopUp);
        }

        void repositoryItemDialogEdit_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling every popup request keeps the empty dropdown list from ever opening.
            e.Cancel = true;
        }

        private void _ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            ComboBoxEdit control = (ComboBoxEdit)sender;
            try
            {
                FolderBrowserDialogExtended dialogExtended = new FolderBrowserDialogExtended();
                // An empty field leaves the dialog's starting folder unset.
                if (!string.IsNullOrEmpty(control.Text))
                {
                    dialogExtended.DirectoryPath = control.Text;
                }
                if (dialogExtended.ShowDialog(control.FindForm()) == DialogResult.OK)
                {
                    // The text is replaced only when the dialog returns OK; cancelling keeps the
                    // previous path.
                    control.Text = dialogExtended.DirectoryPath;
                }
            }
            catch (Exception exception)
            {
                // Any failure is rethrown as a MessageException carrying the original exception as
                // its inner exception.
                throw new MessageException(exception.Message, exception);
            }
        }

        public string GetName(object context, IOptionGroup group, string name)
        {
            return null;
        }

        public virtual string GetDisplayText(object context, IOptionGroup group, string name)
        {
            switch (name)
            {
                case "SourceFolderRoot":
                    return SourceControlSR.Option_SourceFolderRootCaption;

                case "LinkFolderRoot":
                    return SourceControlSR.Option_LinkFolderRootCaption;
            }
            // Any other name, including IncludeDependencies, gets null here.
            return null;
        }

        public virtual string GetDescription(object context, IOptionGroup group, string name)
        {
            return null;
        }

        public object GetDefaultValue(object context, IOptionGroup group, string name)
        {
            return group.GetDefaultValue(name);
        }

        public object GetValue(object context, IOptionGroup group, string name)
        {
            return group.GetValue(name);
        }

        public virtual bool IsEnabled(object context, IOptionGroup group, string name)
        {
            return true;
        }

        public virtual bool IsVisible(object context, IOptionGroup group, string name)
        {
            return true;
        }

        public bool OnValueChanging(object context, IOptionGroup group, string name, object newValue, IList<string> optionsToRefresh)
        {
            return true;
        }

        public bool SetValue(object context, IOptionGroup group, string name, object value, IList<string> optionsToRefresh)
        {
            // The value is passed to the group without any checks, the method always reports
            // success, and optionsToRefresh is left empty.
            group.SetValue(name, value);
            return true;
        }

        public bool Edit(object context, IOptionGroup group, string name, IList<string> optionsToRefresh)
        {
            return true;
        }

        public bool HasSpecialEditor(object context, IOptionGroup group, string name)
        {
            return false;
        }

        public RepositoryItem GetEditor(object context, IOptionGroup group, string name)
        {
            // Only the two folder options get the custom editor; every other option gets null.
            if (name == "LinkFolderRoot" || name == "SourceFolderRoot")
                return repositoryItemDialogEdit;
            
            return null;
        }
    }
}
