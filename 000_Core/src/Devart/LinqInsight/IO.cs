using System;
using System.IO;

namespace Devart.LinqInsight
{
	internal static class IO
	{
		/// <summary>
		/// Deletes a folder and what it holds; a folder in use or already gone is left as it is.
		/// </summary>
		internal static void SafeDeleteFolder(string path)
		{
			try
			{
				if (Directory.Exists(path))
					Directory.Delete(path, true);
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
		}
	}
}
