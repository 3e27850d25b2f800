/*
 * Carries out each user-facing step of the rename for its Refactoring: a modal marquee progress
 * dialog while references resolve, the rename options form, the optional preview form and the
 * closing message. The progress dialog is created once, reused and freed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
    public class RefactoringView : IRefactoringView, IDisposable
    {
        private Refactoring _refactoring;
        private readonly ProgressDialog _progressBar;

        public RefactoringView (Refactoring refactoring)
        {
            _refactoring = refactoring;
            _progressBar = new ProgressDialog {Title = ZalbeLiaSR.ResolvingReferencesMessage, Style = ProgressBarStyle.Marquee, StartPosition = FormStartPosition.CenterParent};
        }

        /// <summary>
        /// Opens the dialog only if it is not already showing; an open dialog yields false at once.
        /// The result is true only when HideProgress later sets OK, so any other close gives false.
        /// </summary>
        public bool ShowProgress ()
        {
            DialogResult dialogResult = DialogResult.Cancel;
            if (!_progressBar.Visible)
                dialogResult = _progressBar.ShowDialog (_refactoring.Host);
            return dialogResult == DialogResult.OK;
        }

        public void HideProgress ()
        {
            if (_progressBar.Visible)
                _progressBar.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Null unless the form closes with OK.
        /// </summary>
        public RenameOptions GetRenameOptions ()
        {
            RenameOptions renameOptions = null;
            using (CodeRefactorRenameForm form = new CodeRefactorRenameForm (_refactoring))
                if (form.ShowDialog () == DialogResult.OK)
                    renameOptions = form.Options;
            return renameOptions;
        }

        /// <summary>
        /// Without ShowPreview this returns true and shows nothing. With it, only an OK close
        /// counts as confirmation.
        /// </summary>
        public bool PreviewRenamings (RenameOptions options, IList<CodeRefactorItem> refactorItems)
        {
            if (options.ShowPreview)
            {
                using (CodeRefactorPreviewForm form = new CodeRefactorPreviewForm (_refactoring.Container, options, refactorItems))
                    if (form.ShowDialog () != DialogResult.OK)
                        options = null;
            }
            return options != null;
        }

        /// <summary>
        /// Only NoSymbol and NoDefinition produce a message; the latter quotes the Reference text.
        /// </summary>
        public void ShowFinalMessage (RefactoringResult refactoringResult)
        {
            if (refactoringResult == RefactoringResult.NoSymbol)
            {
                ServiceManager.Messages.ShowCustomMessage(null, ZalbeLiaSR.NoSymbolToRename, null, new[] { GlossaryRes.OkButton }, 0, 0, MessageBoxIcon.Asterisk);
                return;
            }

            if (refactoringResult == RefactoringResult.NoDefinition)
                ServiceManager.Messages.ShowError (null, string.Format (CultureInfo.CurrentCulture, ZalbeLiaSR.DefinitionNotFound, _refactoring.Reference.Text));
        }

        public void Dispose ()
        {
            _progressBar.Dispose ();
        }
    }
}
