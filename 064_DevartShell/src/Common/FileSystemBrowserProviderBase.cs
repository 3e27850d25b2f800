/*
 * Base class for directory-browser providers that turns paths into lists of segments and back.
 * GetParts splits a path on either platform separator and GetFullPath joins segments with
 * DirectorySeparatorChar, so the two round-trip. Subclasses supply the directory listing, the
 * source name and path formatting. IsDirInDefault matches a directory against the first segment of
 * a default path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace Devart.Shell.Common
{
	public abstract class FileSystemBrowserProviderBase : IFileSystemBrowserProvider
	{
		private bool hasDrives;

		public virtual char DirectorySeparatorChar
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Path.DirectorySeparatorChar;
			}
		}

		public abstract string Directory { get; }

		public virtual bool HasDrives
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return hasDrives;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				hasDrives = value;
			}
		}

		public abstract string SourceName { get; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void Cancel()
		{
		}

		public abstract string FormatSelectedPath(string text);

		public abstract List<string> GetDirectories(string nodePath);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual string GetFullPath(List<string> parts)
		{
			// Joins parts with a separator, adding it only once the builder is non-empty. For
			// example ["C:", "Temp"] gives "C:\Temp" when the separator is '\'. A leading empty
			// part adds no separator before the next part.
			StringBuilder stringBuilder = new StringBuilder();
			foreach (string current in parts)
			{
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Append(DirectorySeparatorChar);
				}
				stringBuilder.Append(current);
			}
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual List<string> GetParts(string path)
		{
			// These are the Path separators, not the overridable DirectorySeparatorChar, so an
			// override does not change how paths are split.
			char[] directorySeparatorChars = new char[]
			{
				Path.DirectorySeparatorChar,
				Path.AltDirectorySeparatorChar
			};
			// Leading and trailing separators are removed first, so "\C:\Temp\" becomes "C:\Temp"
			// and splits to ["C:", "Temp"]. A path made only of separators returns null, not an
			// empty list. Repeated inner separators leave empty entries.
			string text = path.Trim(directorySeparatorChars);
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			List<string> list = new List<string>(5);
			list.AddRange(text.Split(directorySeparatorChars));
			return list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsDirInDefault(List<string> defaultDirectoryPath, string dir)
		{
			// Only the first element of the default path is compared, case-insensitively in the
			// current culture, after the trailing separator is trimmed from dir. "C:\" matches
			// ["C:", "Work"], and a null or empty list gives false.
			return defaultDirectoryPath != null && defaultDirectoryPath.Count > 0 && string.Compare(dir.TrimEnd(new char[]
			{
				this.DirectorySeparatorChar
			}), defaultDirectoryPath[0], true, CultureInfo.CurrentCulture) == 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual string GetDirectoryName(string path)
		{
			return Path.GetDirectoryName(path);
		}
	}
}
