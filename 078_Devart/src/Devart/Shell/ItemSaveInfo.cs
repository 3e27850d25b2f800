/*
 * Records one document or project queued for saving, with flags marking which steps of the save
 * and close sequence have run; the comparer orders records case-insensitively by item name.
 */
using System;
using System.Collections;

namespace Devart.Shell
{
	internal sealed class ItemSaveInfo
	{
		public object  Item;
		public SaveOptions SaveOptions;
		public string NewFileName;

		public bool OnClosingCalled;
		public bool PreSaveCalled;
		public bool SavePrompted;
		public bool SaveCalled;
		public bool CloseCalled;
		public bool SaveSucceeded;

		public ItemSaveInfo(object item, SaveOptions saveOptions, string newFileName)
		{
			Item = item;
			SaveOptions = saveOptions;
			NewFileName = newFileName;
		}

		public override string ToString()
		{
			if (Item is IDocument)
				return ((IDocument)Item).Name;
			// Any item that is not an IDocument is cast to IProject for its name.
			return ((IProject)Item).Name;
		}


	}

	internal sealed class ItemSaveInfoComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return String.Compare(x.ToString(), y.ToString(), true);
		}
	}
}
