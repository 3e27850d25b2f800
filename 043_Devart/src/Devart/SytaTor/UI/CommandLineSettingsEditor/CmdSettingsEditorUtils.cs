/*
 * Shows the standard open-file, save-file and folder dialogs, each preset from the field's current
 * text. Each returns true with the chosen path in the out value on OK, and false with null
 * otherwise. Each dialog is disposed when its method returns.
 */
using Devart.Shell.Controls;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor
{
	public static class CmdSettingsEditorUtils
	{
		/// <summary>
		/// The filter parts are joined with '|', so ("Text (*.txt)", "*.txt") becomes "Text
		/// (*.txt)|*.txt", the format FileDialog.Filter expects.
		/// </summary>
		public static bool GetOpenFileDialogValue(out object value, string fileName, params object[] parameters)
		{
			value = null;

			using FileDialog openFileDialog = GetOpenFileDialog(string.Join("|", parameters));

			if (!string.IsNullOrEmpty(fileName))
			{
				fileName = fileName.Trim();
			}

			openFileDialog.FileName = fileName;
			// The dialog opens in the directory of the current value, or in its default location
			// when that yields null.
			openFileDialog.InitialDirectory = GetDirectoryPath(fileName);
			// Lets the user pick a path whose file does not exist yet.
			openFileDialog.CheckFileExists = false;

			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				value = openFileDialog.FileName;
				return true;
			}

			return false;
		}

		public static bool GetFolderBrowserDialogValue(out object value, string selectedPath)
		{
			value = null;

			using FolderBrowserDialogExtended folderBrowserDialog = GetFolderBrowserDialog();

			// The current value is passed in as is; an empty or null string is not checked here.
			folderBrowserDialog.DirectoryPath = selectedPath;

			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				value = folderBrowserDialog.DirectoryPath;
				return true;
			}

			return false;
		}

		public static bool GetSaveFileDialogValue(out object value, string fileName, params object[] parameters)
		{
			value = null;

			using FileDialog saveFileDialog = GetSaveFileDialog(string.Join("|", parameters));

			if (!string.IsNullOrEmpty(fileName))
			{
				fileName = fileName.Trim();
			}

			saveFileDialog.FileName = fileName;
			saveFileDialog.InitialDirectory = GetDirectoryPath(fileName);

			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				value = saveFileDialog.FileName;
				return true;
			}

			return false;
		}

		private static FileDialog GetOpenFileDialog(string filter)
		{
			return new OpenFileDialog { Filter = filter };
		}

		private static FileDialog GetSaveFileDialog(string filter)
		{
			return new SaveFileDialog { Filter = filter };
		}

		private static FolderBrowserDialogExtended GetFolderBrowserDialog()
		{
			return new FolderBrowserDialogExtended();
		}

		private static string GetDirectoryPath(string path)
		{
			// Returns null for blank input or input with invalid path characters, so
			// Path.GetDirectoryName is never called on them. For example, "C:\out\log.txt" gives
			// "C:\out".
			if (string.IsNullOrWhiteSpace(path) || Path.GetInvalidPathChars().Any(x => path.Contains(x)))
			{
				return null;
			}

			return Path.GetDirectoryName(path);
		}
	}
}
