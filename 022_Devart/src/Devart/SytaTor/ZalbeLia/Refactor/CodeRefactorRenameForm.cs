/*
 * Dialog that renames one declaration through a refactoring. It opens with the declaration's
 * current name and location, and it hides the options for overloads, comments and strings. Sync
 * keeps those options turned off. The OK button stays disabled while the new name equals the old
 * one after quote removal. On apply, a name clash asks for confirmation before closing.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.SytaTor.Utils;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.Resources;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Refactor;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
    /// <summary>
    /// Определяет форму для обработки переименования переменных.
    /// </summary>
    public class CodeRefactorRenameForm : RenameForm
    {
        Refactoring refactoring;
        IDeclaration declaration;

        /// <summary>
        /// Создает экземпляр класса CodeRefactorRenameForm.
        /// </summary>        
        /// <param name="refactoring"> Ссылка на рефакторинг. </param>
        public CodeRefactorRenameForm(Refactoring refactoring)
            : base(refactoring.Container)
        {
            this.refactoring = refactoring;
            declaration = refactoring.Declaration;
            // The old name is stored in the options so OnRenameTextChanged can compare against it.
            Options.OldName = declaration.Name;
            edRename.Text = declaration.Name;
            edLocation.Text = declaration.Location.Moniker;

            // Hidden options are still cleared in Sync, so they cannot carry values left over from
            // the base form.
            chkOverloads.Visible = false;
            chkComments.Visible = false;
            chkStrings.Visible = false;
            Size = MinimumSize = new System.Drawing.Size(403, 200);
        }

        /// <summary>
        /// Определяет идентификатор контекстного справочного раздела для данной формы.
        /// </summary>		
        protected override string HelpKeyword
        {
            get { return DbHelpKeywords.CodeRefactoringRenameDialog; }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            edRename.SelectAll();
        }

        protected override string GetRenameText()
        {
            // The typed text is passed through the refactoring's alias validation before it
            // becomes the new name.
            return refactoring.ValidateAlias(edRename.Text, nameConverter);
        }

        protected override void OnRenameTextChanged()
        {
            base.OnRenameTextChanged();
            var newName = nameConverter.ClearQuotes(Options.NewName);
            var oldName = nameConverter.ClearQuotes(Options.OldName);
            // The &= keeps any disabling done by the base class and also disables OK when both
            // names match once ClearQuotes is applied to each.
            btOk.Enabled &= (newName != oldName);
        }

        protected override void Sync(bool updateControls)
        {
            base.Sync(updateControls);
            // In both directions these three options are forced to false, whether values go to the
            // controls or back into the options.
            if (updateControls)
            {
                chkStrings.Checked = false;
                chkComments.Checked = false;
                chkOverloads.Checked = false;
            }
            else
            {
                Options.LookInStrings = false;
                Options.LookInComments = false;
                Options.RenameOverloads = false;
            }
        }

        protected override void OnApply()
        {
            var newName = nameConverter.ClearQuotes(Options.NewName);
            // Looks for another declaration that already uses the unquoted new name, relative to
            // the one being renamed.
            var duplicate = Refactoring.FindDeclaration(newName, declaration);

            if (duplicate != null)
            {
                string message = string.Format(ProviderSR.RenameDuplicate, Options.NewName);
                string[] buttons = new string[] { GlossaryRes.YesButton, GlossaryRes.CancelButton };
                int result = ServiceManager.Messages.ShowCustomMessage(null, message, ServiceManager.Messages.DefaultCaption, buttons, 0, 1, System.Windows.Forms.MessageBoxIcon.Warning);

                // Index 0 is the Yes button. Choosing it closes the dialog with OK without calling
                // base.OnApply, while Cancel keeps the dialog open and returns focus to the name
                // box.
                if (result == 0)
                {
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    edRename.Focus();
                }
            }
            else
            {
                base.OnApply();
            }
        }
    }
}
