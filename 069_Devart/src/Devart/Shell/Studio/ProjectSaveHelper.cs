/*
 * Wraps a document or project queued for saving with its save options, file extension and status
 * flags. SaveItemComparer compares the ToString names case-insensitively, so sorting orders
 * documents and projects by name regardless of letter case.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.Shell.Studio
{
    internal sealed class SaveItem
    {
        public object Item;
        public SaveOptions Options;
        public string Extension;
        public bool Selected;
        public bool Modified;
        public bool ReadOnly;
        public bool NewFile;
        public bool Saved;
        public bool Skipped;

        public SaveItem(object id, SaveOptions so, string ext)
        {
            this.Item = id;
            this.Options = so;
            this.Extension = ext;
        }

        public override string ToString()
        {
            // Item must be an IDocument or an IProject; any other object makes the IProject cast
            // throw InvalidCastException.
            if (this.Item is IDocument)
                return ((IDocument)this.Item).Name;
            else
                return ((IProject)this.Item).Name;
        }
    }

    internal sealed class SaveItemComparer : IComparer<SaveItem>
    {
        public int Compare(SaveItem x, SaveItem y)
        {
            return string.Compare(x.ToString(), y.ToString(), true);
        }
    }
}
