/*
 * Exports the diagram's work area to an image file that the user picks in a save dialog. The
 * action is enabled only while the root work area is not empty. When run, it fills the dialog from
 * the export service's filters and proposes the current document's name without its extension. It
 * then passes the chosen filter index and a newly created file stream to the export service. An
 * existing read-only target is refused with a warning, and a failed export deletes the partly
 * written file and shows an error message.
 */
namespace DiagramActions {
    using Devart.Diagram;
    using Devart.Shell;
    using System.Windows.Forms;
    using System;
    using System.IO;

    internal class ExportImageAction : Devart.Diagram.Action {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ExportImageAction(ControllerService controllerService) : base(controllerService) {
        }

        public override string Name {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return Devart.SytaTor.DiagrammingSR.ExportToImageCmdToolTip;
            }
        }

        public override bool Enabled {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return !this.controllerService.RootController.WorkArea.IsEmpty;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool InternalExecute() {
            string fileName = null;
            int filterIndex = 0;
            using (var dialog = new SaveFileDialog()) {
                // The 1-based FilterIndex the user selects is later passed straight to Export, so
                // each filter's position in this joined list is what picks the export format.
                dialog.Filter = String.Join("|", controllerService.ImageExportService.GetFileExportFilters());
                var document = controllerService.GetService<IDocument>();
                if (document != null)
                    dialog.FileName = Path.GetFileNameWithoutExtension(document.Name);
                // Cancelling the dialog ends the action before any file is created or checked.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                fileName = dialog.FileName;
                filterIndex = dialog.FilterIndex;
            }

            // An existing read-only file is reported by name and left untouched, so File.Create
            // below is not attempted on it.
            if (File.Exists(fileName) && ((File.GetAttributes(fileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)) {
                ServiceManager.Messages.ShowWarning(null, Devart.SytaTor.DiagrammingSR.CannotExportToReadOnlyFile, new string[] { fileName });
                return false;
            }

            using (var stream = File.Create(fileName)) {
                try {
                    controllerService.ImageExportService.Export(filterIndex, stream);
                    return false;
                } catch {
                    try {
                        // The stream is closed first so its handle is released before deletion;
                        // the message sits in finally so it is shown even if closing or deleting
                        // throws.
                        stream.Close();
                        File.Delete(fileName);
                    } finally {
                        ServiceManager.Messages.ShowCustomMessage(null, Devart.SytaTor.DiagrammingSR.ExDiagramCannotBeExported, null, Mv2sd1ukfSGNYKPqwiA.ExportMessages.d8daARNaAY, new string[] { GlossaryRes.OkButton }, 0, 0, MessageBoxIcon.Exclamation);
                    }
                    return false;
                }
            }
        }
    }
}
