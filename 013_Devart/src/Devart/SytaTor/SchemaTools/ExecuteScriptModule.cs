/*
 * Registers the script-execution commands in the shell and runs them. The execute command opens a
 * wizard prefilled with the provider's default connection, the selected explorer database and a
 * file name. The multiple-targets command is registered only when its feature is available; it
 * wires a view, presenter and view model from the provider's container into a modal form, which
 * refuses an OK close until the view validates. RunScriptWriter streams buffered characters into a
 * plain or zipped file, opening it on first use, and deletes the file on finish if any write or
 * close failed.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Core.Interfaces.Services.Command;
using Devart.Shell.Integration.Interfaces;
using Devart.SytaTor.Wizards;

namespace Devart.SytaTor.SchemaTools
{
    public abstract class ExecuteScriptModule : Shell.Common.ModuleBase
    {
        /// <summary>
        /// Container for the provider id given to the constructor; every handler resolves its
        /// objects from it, and its Id selects the default connection.
        /// </summary>
        private IIocContainer container;

        public ExecuteScriptModule(Guid providerId)
        {
            this.container = ServiceManager.GetContainer(providerId);
        }

        public override void Attach(IShellIntegration shellIntegration)
        {
            base.Attach(shellIntegration);
            // The base attach runs first; handlers are then registered under the same feature
            // check RegisterCommands uses, so each command and its handler appear together.
            this.RegisterCommandHandlers();
        }

        public override void RegisterCommands(ICommandsIntegration commands)
        {
            base.RegisterCommands(commands);

            commands.AddGroup("ScriptExecution");
            commands.Add("ExecuteScript", "ScriptExecution", "File", SR.ExecuteScriptMenuText, SR.FileExecuteScriptCmdTooltip, 810, CommandBehaviour.None);
            if (ServiceManager.Features.IsAvailable(@"RunScriptOnMultipleTargets"))
            {
                commands.Add("RunScriptOnMultipleTargets", "ScriptExecution", "Sql", SR.ExecuteScriptOnMultipleTargetsMenuText, string.Empty, 810, CommandBehaviour.None);
            }
        }

        private void RegisterCommandHandlers()
        {
            CommandTarget.RegisterCommandHandlers("ExecuteScript", "ScriptExecution", this.ExecuteScript_Invoke, null);
            if (ServiceManager.Features.IsAvailable(@"RunScriptOnMultipleTargets"))
            {
                CommandTarget.RegisterCommandHandlers(@"RunScriptOnMultipleTargets", "ScriptExecution", this.RunScriptOnMultipleTargets_Invoke, this.RunScriptOnMultipleTargets_Update);
            }
        }

        private void ExecuteScript_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            var wizard = container.Resolve<ExecuteScriptWizard>();
            var connection = ServiceManager.GetService<IDataConnectionService>().GetDefaultConnection(container.Id);
            if (connection != null)
                wizard.ConnectionName = connection.Name;

            // The explorer selection is consulted only when no instance is passed; a string
            // instance becomes the file name, and any other instance leaves FileName null.
            if (instance == null)
            {
                var database = FindDatabase();
                if (database != null)
                    wizard.DatabaseName = database.Name;
            }

            wizard.FileName = instance as string;
            wizard.Execute();
        }

        private void RunScriptOnMultipleTargets_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            var view = container.Resolve<IRunScriptView>();
            // View and presenter reference each other; the presenter receives its view model
            // before its view.
            view.Presenter = container.Resolve<IRunScriptViewPresenter>();
            view.Presenter.ViewModel = container.Resolve<IRunScriptViewModel>();
            view.Presenter.View = view;
            using (var form = new RunScriptOnMultipleTargetsForm(view))
            {
                // OnExecute runs only after an OK result, and by then OnClosing has kept the form
                // open until the view validated.
                if (form.ShowDialog(ServiceManager.MainWindow) == System.Windows.Forms.DialogResult.OK)
                    view.Presenter.OnExecute();
            }
        }

        private void RunScriptOnMultipleTargets_Update(ICommand command, ref CommandStatus status, object instance)
        {
            // Visible only while the active window is a document window holding a document; the
            // command is always enabled.
            command.Visible = (ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow)?.Document != null;
            command.Enabled = true;
        }

        private IDatabase FindDatabase()
        {
            IDatabase database = null;
            IList<INode> selection = null;
            if (ServiceManager.Container.IsRegistered<IExplorerService>())
            {
                var explorer = ServiceManager.Container.Resolve<IExplorerService>();
                if (explorer.HierarchyWindow != null)
                    selection = explorer.HierarchyWindow.SelectedNodes;
            }

            // Only the first selected node is examined; no explorer service, no hierarchy window
            // or an empty selection all give null.
            if (selection != null && selection.Count > 0)
                database = PopupProviderUtils.GetDatabase(selection[0]);

            return database;
        }
    }
}
namespace Devart.SytaTor.SchemaTools
{
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Controls;

/// <summary>
/// Dialog that hosts the run-script view, fill-docked, and defers to it for validation on OK.
/// </summary>
class RunScriptOnMultipleTargetsForm : SizeableDialog
	{
        private IRunScriptView view;

		public RunScriptOnMultipleTargetsForm(IRunScriptView view)
		{
            this.view = view;

			// Set Form Properties
            Name                    = "RunScriptOnMultipleTargetsForm";
            ClientSize              = new Size(384, 512);
			// The minimum is taken from the whole form size after a 384x512 client area, frame
			// included; the client area is then enlarged to 480x640 for the initial size.
			MinimumSize             = Size;
			ClientSize              = new Size(480, 640);
			Padding = new Padding(8);
			Text                    = SchemaToolsSR.RunScriptOnMultipleTargetsForm_Text;

            // The view must also be a Control, or this cast throws.
            var viewControl         = (Control)view;
            viewControl.Dock    = DockStyle.Fill;
            Controls.Add(viewControl);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			switch (keyData)
			{
				// Escape closes without an OK result, so OnClosing skips validation.
				case Keys.Escape:
					Close();
					return true;
				default:
					return base.ProcessDialogKey(keyData);
			}
		}

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // A failed validation on an OK close cancels the close so the user can correct the
            // input.
            if(DialogResult == System.Windows.Forms.DialogResult.OK && !this.view.Validate())
            {
                e.Cancel = true;
            }
            base.OnClosing(e);
        }
	}
}
namespace Devart.SytaTor.SchemaTools
{
using System;
using System.IO;
using Ionic.Zip;
using System.Reflection;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using System.Text;
using System.Collections.Generic;
    /// <summary>
    /// Buffered character sink that writes to a file, optionally as a single .sql entry in a zip
    /// archive.
    /// </summary>
    class RunScriptWriter : BufferedOperation<char>
	{
		string fileName;
		Encoding encoding;
		TextWriter writer;
		CompressionInfo compression;

		bool hasErrors;
		bool isZip64;

		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		public Encoding Encoding
		{
			get { return encoding; }
			set { encoding = value; }
		}

		public CompressionInfo Compression
		{
			get
			{
				if (compression == null)
					compression = new CompressionInfo();
				return compression;
			}
			set
			{
				compression = value;
			}
		}

		public bool HasErrors
		{
			get { return hasErrors; }
			set { hasErrors = value; }
		}

		public bool IsZip64
		{
			get { return isZip64; }
			private set { isZip64 = value; }
		}

		public TextWriter Writer
		{
			// CurrentWriter wins when set; otherwise the cached writer is used, opened by
			// GetWriter on first access, which creates the file.
			get { return CurrentWriter ?? writer ?? (writer = GetWriter()); }
		}

		public TextWriter CurrentWriter { get; set; }

		private void InitializeFileLocation()
		{
			var path = Path.GetDirectoryName(FileName);
			if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}

		protected override void OnFinish()
		{
			base.OnFinish();

			try
			{
				// Close the output stream.

				var streamWriter = Writer as StreamWriter;
				// The zip stream is captured before closing, because it is needed afterwards to
				// read the Zip64 flag and close the underlying stream.
				var zipStream = (streamWriter != null ? streamWriter.BaseStream : null) as ZipOutputStream;
				try
				{
					Writer.Close();
				}
				catch
				{
					HasErrors = true;
					throw;
				}
				finally
				{
					if (zipStream != null)
					{
						// Whether Zip64 was used is read only after the writer has closed and
						// finished the archive.
						IsZip64 = zipStream.OutputUsedZip64;
						CloseStreamDirectly(zipStream);
					}
				}
			}
			finally
			{
				// Runs even if closing throws; HasErrors is set by any failed write or close, so a
				// partial file is removed.
				DeleteFileIfFailed();
			}
		}

		protected override bool ProcessBuffer(IList<char> buffer)
		{
			try
			{
				if (buffer.Count > 0)
				{
					// The cast relies on CreateBuffer returning a CharList; the first Count chars
					// of its raw array are written, then the buffer is emptied for reuse.
					Writer.Write(((CharList)buffer).RawData, 0, buffer.Count);
					buffer.Clear();
				}
			}
			catch
			{
				HasErrors = true;
				throw;
			}
			return false;
		}

		protected override IList<char> CreateBuffer()
		{
			// Capacity of 1024 * 1024 * 8 = 8,388,608 characters.
			return new CharList(1024 * 1024 * 8);
		}

		private TextWriter GetWriter()
		{
			Stream stream = null;

			InitializeFileLocation();

			// Open the output stream for writing.
			if (Compression.Compress)
			{
				var zipStream = new ZipOutputStream(FileName);
				zipStream.CompressionLevel = Compression.CompressionLevel;
                // This binds to the static System.Text.Encoding.Default, not the Encoding
                // property, so entry names use the system default encoding regardless of the
                // content encoding.
                zipStream.ProvisionalAlternateEncoding = Encoding.Default;
				zipStream.Comment = Compression.ArchiveComment;
				// The field is non-null here because the Compression getter above has already
				// created it.
				if (!string.IsNullOrEmpty(compression.Password))
				{
					zipStream.Encryption = compression.Encryption;
					zipStream.Password = compression.Password;
				}

				zipStream.PutNextEntry(GetUniqueEntryName(FileName));

				// Zip64 is used only when the data needs it; OnFinish records whether it was.
				zipStream.EnableZip64 = Zip64Option.AsNecessary;
				stream = zipStream;
			}
			else
				stream = new FileStream(FileName, FileMode.Create);

			return new StreamWriter(stream, Encoding);
		}

		private static void CloseStreamDirectly(ZipOutputStream zipStream)
		{
			if (zipStream != null)
			{
				try
				{
					// The underlying stream is reached through a non-public property by
					// reflection; a missing property or null value is traced, and exceptions are
					// traced rather than thrown.
					var p = typeof(ZipOutputStream).GetProperty("OutputStream", BindingFlags.NonPublic | BindingFlags.Instance);
					if (p != null)
					{
						var outputStream = p.GetValue(zipStream, null) as Stream;
						if (outputStream != null)
							outputStream.Close();
						else
							Tracer.WriteLine(@"""OutputStream"" value is null");
					}
					else
						Tracer.WriteLine(@"No ""OutputStream"" property found");
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
				}
			}
		}

		/// <summary>
		/// Failures while deleting are only traced, so they cannot hide the exception already
		/// propagating from OnFinish.
		/// </summary>
		private void DeleteFileIfFailed()
		{
			try
			{
				if (HasErrors && File.Exists(FileName))
					File.Delete(FileName);
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}
		}

		private static string GetUniqueEntryName(string fileName)
		{
			string path = null;
			string name = null;
			FileUtils.DecomposePath(fileName, ref path, ref name);

			// Only the last extension is stripped, and only when the dot is not the first
			// character: "backup.v2.zip" gives "backup.v2.sql", ".hidden" gives ".hidden.sql", and
			// "script" gives "script.sql".
			int index = name.LastIndexOf('.');
			if (index > 0)
				name = name.Remove(index);

			return name + ".sql";
		}
	}
}
