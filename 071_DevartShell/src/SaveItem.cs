/*
 * Describes one entry in a save operation: a document, a project or any other object, plus its
 * save options, target file name and state flags that callers set. Items sort by display name,
 * ignoring case.
 */
using System;

namespace Devart.Shell
{
    internal sealed class SaveItem : IComparable
    {
        public string FileName;
        public SaveOptions Options;

        public SaveItem(IDocument document, SaveOptions options, string fileName)
            : this(options, fileName)
        {
            // The document and project overloads reject null; the object overload accepts it.
            Item = document ?? throw new ArgumentNullException("Document cannot be null!");
        }

        public SaveItem(IProject project, SaveOptions options, string fileName)
            : this(options, fileName)
        {
            Item = project ?? throw new ArgumentNullException("Project cannot be null!");
        }

        public SaveItem(object item, SaveOptions options, string fileName)
            : this(options, fileName)
        {
            Item = item;
        }

        /// <summary>
        /// Runs before every public constructor, so Options and FileName are set before Item.
        /// </summary>
        private SaveItem(SaveOptions options, string fileName)
        {
            Options = options;
            FileName = fileName;
        }

        public bool IsSelected { get; set; }

        public bool IsSaved { get; set; }

        public bool IsNew { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsModified { get; set; }

        public bool IsCanceled { get; set; }

        public object Item { get; }

        public override string ToString()
        {
            var document = Item as IDocument;
            if (document != null)
                return document.Name;

            var project = Item as IProject;
            if (project != null)
                return project.Name;

            // Items other than documents or projects have no name and sort by a null string.
            return null;
        }

        public int CompareTo(object obj)
        {
            var other = obj as SaveItem;
            // A non-SaveItem argument, including null, compares as greater than this item.
            if (other == null)
                return -1;

            return string.Compare(ToString(), other.ToString(), true);
        }
    }
}
