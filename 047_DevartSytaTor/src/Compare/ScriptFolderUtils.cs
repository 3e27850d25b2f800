using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.Compare
{
	/// <summary>
	/// Utility methods for scripts folder structure manipulation.
	/// </summary>
	public class ScriptFolderUtils
	{
		public const string DataDirectory = "StaticData";
		public const string Data = ".Data";

		/// <summary>
		/// Gets the path to object's data file.
		/// </summary>
		/// <returns>Returns path the object's data file.</returns>
		public static string GetDataFile(IDbTable table)
		{
			return GetDataFile(table.ModelInfo.Location.Moniker);
		}

		/// <summary>
		/// Gets the path to object's data file.
		/// </summary>
		/// <returns>Returns path the object's data file.</returns>
		public static string GetDataFile(string tableFilePath)
		{
			string sourceFolder = Path.Combine(Path.GetDirectoryName(tableFilePath), DataDirectory);
			string dataFileName = Path.GetFileNameWithoutExtension(tableFilePath);
			dataFileName = dataFileName + Data + ".sql";
			if (!Directory.Exists(sourceFolder))
				return null;

			string[] sourceFiles = Directory.GetFiles(sourceFolder, dataFileName, SearchOption.AllDirectories);
			if (sourceFiles.Length == 0)
				return null;
			
			return sourceFiles[0];
		}

		/// <summary>
		/// Gets the path to a data file of object.
		/// </summary>
		/// <returns>Returns path to a data file of object.</returns>
		public static string GetDataFilePath(IDbTable table)
		{
			return GetDataFilePath(table.ModelInfo.Location.Moniker);
		}

		/// <summary>
		/// Gets the path to a data file of object.
		/// </summary>
		/// <returns>Returns path to a data file of object.</returns>
		public static string GetDataFilePath(string tableFilePath)
		{
			string sourceFolder = Path.Combine(Path.GetDirectoryName(tableFilePath), DataDirectory);
			string dataFileName = Path.GetFileNameWithoutExtension(tableFilePath);
			return Path.Combine(sourceFolder, dataFileName + ".Data.sql");
		}

		/// <summary>
		/// Cleans up the script folder structure.
		/// </summary>
		/// <param name="scriptFolder">Name of the script folder.</param>
		/// <param name="pathsToTest">A collection of paths which should be tested. 
		/// They are pathnames relative to the folder specified as the first parameter of the method.</param>
		public static IEnumerable<string> CleanupScriptFolder(string scriptFolder, IEnumerable<string> pathsToTest)
		{
			Dictionary<string, string> pathsToCleanup = new Dictionary<string, string>();
			foreach (string pathToTest in pathsToTest)
			{
				// Keyed by full path, so duplicate inputs collapse into one entry; the value keeps
				// the relative path that is reported.
				pathsToCleanup[Path.Combine(scriptFolder, pathToTest)] = pathToTest;
			}

			Queue<KeyValuePair<string, string>> queue =
				new Queue<KeyValuePair<string, string>>(
					pathsToCleanup.Where(
						delegate(KeyValuePair<string, string> x) { return IsEmptyFolder(x.Key); }));

			while (queue.Count > 0)
			{
				KeyValuePair<string, string> key = queue.Dequeue();
				Directory.Delete(key.Key);

				yield return key.Value;

				KeyValuePair<string, string> parentFolder =
					new KeyValuePair<string, string>(Path.GetDirectoryName(key.Key), Path.GetDirectoryName(key.Value));

				// Walks upward only while the relative parent is non-empty and not ".", so the
				// script folder root itself is never deleted. The queue check stops a parent
				// from being queued twice.
				if (!string.IsNullOrEmpty(parentFolder.Value) && parentFolder.Value != "." &&
					!queue.Any(delegate(KeyValuePair<string, string> x) { return x.Key == parentFolder.Key; }) &&
					IsEmptyFolder(parentFolder.Key))
				{
					queue.Enqueue(parentFolder);
					pathsToCleanup[parentFolder.Key] = parentFolder.Value;
				}
			}
		}

		private static bool IsEmptyFolder(string path)
		{
			return Directory.Exists(path) && !Directory.EnumerateFileSystemEntries(path).Any();
		}
	}
}
