/*
 * Defines small value types that pair an offset with a row, an editor GUID with a caret position,
 * and DPI with pixel depth. It also defines an editor type that has a GUID, a name and a list of
 * extensions. Editor types are compared by GUID and name only, and their extension lists are
 * matched by exact, case-sensitive comparison.
 */
using System;
using System.Collections.Generic;

namespace YX
{
	/// <summary>
	/// Location data description
	/// </summary>
	struct TextLocation
	{
		public int _offset;
		public int _row;

		public TextLocation(int offset, int row)
		{
			_offset	= offset;
			_row	= row;
		}
	}

	struct EditorCaretPosition
	{
		public Guid _editorGuid;
		public int _caretPos;

		public EditorCaretPosition(Guid editorGuid, int caretPos)
		{
			_editorGuid	= editorGuid;
			_caretPos	= caretPos;
		}
	}

	struct ScreenSettings
	{
		public int _dpi;
		public int _pixelDepth;

		public ScreenSettings(int dpi, int pixelDepth)
		{
			_dpi		= dpi;
			_pixelDepth = pixelDepth;
		}
	}

	struct EditorTypeInfo
	{
		public Guid _editorTypeGuid;
		public string _editorType;
		/// <summary>
		/// List of displayed extensions
		/// </summary>
		public string[] _exts;

		/// <summary>
		/// Empty value
		/// </summary>
		public static readonly EditorTypeInfo Empty;

		public EditorTypeInfo(Guid editorTypeGuid, string editorType)
		{
			_editorTypeGuid	= editorTypeGuid;
			_editorType		= editorType;
			_exts			= null;
		}
		public EditorTypeInfo (Guid editorTypeGuid, string editorType, string[] exts) : this(editorTypeGuid, editorType)
		{
			_exts = exts;
		}

		public override bool Equals(object obj)
		{
			bool equal		= false;
			if (obj != null)
			{
				EditorTypeInfo type		= (EditorTypeInfo)obj;
				// The extension lists are ignored, so two infos with the same GUID and name are
				// equal; GetHashCode uses the same two fields, which keeps hashing consistent with
				// this equality.
				equal			= (_editorTypeGuid == type._editorTypeGuid) && (_editorType.CompareTo(type._editorType) == 0);
			}

			return equal;
		}

		public override int GetHashCode()
		{
			return _editorType.GetHashCode() ^ _editorTypeGuid.GetHashCode();
		}

		/// <summary>
		/// Returns false when there is no extension list. The invariant-culture comparison is
		/// case-sensitive, so ".SQL" does not match ".sql".
		/// </summary>
		public bool IsAppropriate(string ext)
		{
			if (_exts != null)
			{ 
				foreach(string anExt in _exts)
				{
					if (string.Equals(ext, anExt, StringComparison.InvariantCulture))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The default Empty value has a null name and an empty GUID, so it tests as empty; a
		/// zero-length name with an empty GUID tests as empty too.
		/// </summary>
		public static bool IsEmpty(EditorTypeInfo ed)
		{
			return string.IsNullOrEmpty(ed._editorType) &&
				   ed._editorTypeGuid == Guid.Empty;
		}
	}
}
