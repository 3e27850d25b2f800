/*
 * Exports the diagram to an image file the user picks. The save dialog lists the export service's
 * filters, and the chosen filter index goes to the export service along with an exclusive write
 * stream. If the export fails, the partly written file is deleted and a warning is shown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Devart.Diagram;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor.Diagramming;

namespace Devart.SytaTor
{
	internal class ExportToImageAction : Devart.Diagram.Action
	{
		public override string Name => DiagrammingSR.ExportToImageCmdToolTip;

		/// <summary>
		/// Export is offered only when the root work area is not empty.
		/// </summary>
		public override bool Enabled => !controllerService.RootController.WorkArea.IsEmpty;

		public ExportToImageAction(ControllerService controllerService) : base(controllerService)
		{
		}

		protected override bool InternalExecute()
		{
			string filename = null;
			int filterIndex = 0;

			using (SaveFileDialog sfd = new SaveFileDialog())
			{
				sfd.Filter = string.Join("|", controllerService.ImageExportService.GetFileExportFilters());
				IDocument document = controllerService.GetService<IDocument>();
				if (document != null)
				{
					sfd.FileName = Path.GetFileNameWithoutExtension(document.Name);
				}

				if (sfd.ShowDialog() == DialogResult.OK)
				{
					filename = sfd.FileName;
					// FilterIndex is one-based and is passed to Export unchanged, so it must match
					// the order GetFileExportFilters returned.
					filterIndex = sfd.FilterIndex;
				}
				else
					return false;
			}

			// A read-only target is refused here, because opening it with FileMode.Create would
			// throw.
			if (File.Exists(filename) && (File.GetAttributes(filename) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				ServiceManager.Messages.ShowWarning(null, DiagrammingSR.CannotExportToReadOnlyFile, filename);
				return false;
			}
			// FileMode.Create truncates an existing file, so no old trailing bytes remain after
			// a smaller image is written over a larger existing file.
			using (FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
				try
				{
					controllerService.ImageExportService.Export(filterIndex, fileStream);
				}
				catch
				{
					// The stream is closed before the file is deleted, so our own handle does not
					// block the delete.
					try
					{
						fileStream.Close();
						File.Delete(filename);
					}
					finally
					{
						ServiceManager.Messages.ShowMessage(null, DiagrammingSR.ExDiagramCannotBeExported, null,
							DiagrammingHelpKeywords.ExportDiagramToImage, new string[] { GlossaryRes.OkButton }, 0, 0, MessageIcon.Warning);
					}
				}
			return false;
		}
	}
}
