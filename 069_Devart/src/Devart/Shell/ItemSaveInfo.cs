/*
 * Records one document's or project's progress through a save-and-close sequence. The constructor
 * sets the item, its options and a possible new file name, and the flags record which steps have
 * run. ToString yields the item's name, and the comparer sorts records by it without regard to
 * case.
 */
using System.Collections.Generic;

namespace Devart.Shell
{
	internal sealed class ItemSaveInfo
	{
        public object Item;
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

        #region Public instance methods

        public override string ToString()
        {
        // Anything that is not an IDocument is cast to IProject, so any other item type fails the
        // cast.
        if (Item is IDocument)
        return ((IDocument)Item).Name;
        else // project
        return ((IProject)Item).Name;
        }
        #endregion
    }

    internal sealed class ItemSaveInfoComparer : IComparer<ItemSaveInfo>
    {
        #region IComparer<ItemSaveInfo> Members

        public int Compare(ItemSaveInfo x, ItemSaveInfo y)
        {
        // The comparison ignores case, so "Form1.cs" and "form1.CS" give 0 and count as equal.
        return string.Compare(x.ToString(), y.ToString(), true);
        }
        #endregion
    }
}
