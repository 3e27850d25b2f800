/*
 * Serializable record of one changed item in a revision: item type, change type, current path and
 * optional previous path. The constructor always fills the native change-type text, falling back
 * to the enum name when the caller has none.
 */
using System;

namespace Devart.SytaTor.VersionControl
{
	[Serializable]
	internal class RevisionItem : IRevisionItem
	{
		#region Properties

		public RevisionItemType ItemType { get; private set; }
		public ChangeType ChangeType { get; private set; }
		/// <summary>
		/// Never null or empty after construction.
		/// </summary>
		public string NativeChangeTypeText { get; private set; }
		public string Path { get; private set; }
		/// <summary>
		/// Null unless the caller passes a previous path, as the optional parameter defaults to
		/// null.
		/// </summary>
		public string OldPath { get; private set; }

		#endregion

		#region Ctors
	
		public RevisionItem(RevisionItemType itemType, ChangeType changeType, string nativeChangeTypeText, string path, string oldPath = null)
		{
			ItemType = itemType;
			ChangeType = changeType;
			Path = path;
			OldPath = oldPath;
			// For example, a null or empty text with a changeType named Add stores "Add".
			if (string.IsNullOrEmpty(nativeChangeTypeText))
			{
				NativeChangeTypeText = changeType.ToString();
			}
			else
			{
				NativeChangeTypeText = nativeChangeTypeText;
			}
		}
				
		#endregion

	}

}
