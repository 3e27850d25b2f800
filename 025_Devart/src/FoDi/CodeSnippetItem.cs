/*
 * Wraps one snippet file as a node in a hierarchy tree and holds the CodeSnippet loaded from that
 * file when the file exists. The node's display and edit text is the snippet's shortcut or its
 * title, depending on IsShortcutType. Rename writes a new value into the matching XML element of
 * the file and then updates the in-memory snippet. CheckOK marks a node that has no snippet with
 * an overlay and runs before CreateDataObject packs the node and its snippet into a data object.
 * Clone and Copy take the snippet through CodeSnippet.Clone rather than sharing the reference.
 */
namespace FoDi
{
    #region Using Directives
    using System.ComponentModel;
    using System.IO;
    using System.Xml;

    using Devart.Shell;
    using Devart.Shell.Common;
    using Devart.SytaTor.ZalbeLia;
    #endregion

    /// <summary>
    /// Represents code snippets item.
    /// </summary>
    internal class CodeSnippetItem : FileItem, ICloneableNode
    {
        /// <summary>
        /// Null when no file name was given or the file is missing; the text getters below then
        /// return an empty string.
        /// </summary>
        private CodeSnippet snippet;
        /// <summary>
        /// Set once Rename has written the file; nothing in this class resets it.
        /// </summary>
        private bool confirmChanging = false;
        /// <summary>
        /// Selects whether the node shows and renames the snippet's Shortcut (true) or its Title
        /// (false).
        /// </summary>
        private bool isShortcutType;

        /// <summary>
        /// Copy constructor used by Clone; it keeps the source path and display mode, and clones
        /// the snippet if there is one.
        /// </summary>
        private CodeSnippetItem(CodeSnippetItem item)
            : base(item.Path, 601)
        {
            this.InitializeNode();
            if (item.Snippet != null)
            {
                this.snippet = (CodeSnippet)item.Snippet.Clone();
            }
            this.NodeObject = this.snippet;
            this.IsShortcutType = item.IsShortcutType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeSnippetItem"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public CodeSnippetItem(string fileName)
            : base(fileName, 601)
        {
            this.InitializeNode();
            // An empty name or a missing file leaves snippet and NodeObject unset, which CheckOK
            // later reports.
            if (!string.IsNullOrEmpty(fileName))
            {
                if (Exists)
                {
                    CodeSnippet snippet = new CodeSnippet(fileName);
                    this.snippet = snippet;
                    this.NodeObject = this.snippet;
                }
            }
        }

        /// <summary>
        /// Sets the delete prompt, the object type and the data format that CreateDataObject uses
        /// for the node.
        /// </summary>
        private void InitializeNode()
        {
            this.confirmDropText = Devart.SytaTor.ZalbeLiaSR.CodeSnippets_SnippetDelete;
            this.objectType = "CodeSnippet";
            this.dataFormat = "CF_CODE_SNIPPET_NODE";
        }

        /// <summary>
        /// Gets the snippet.
        /// </summary>
        /// <value>The snippet.</value>
        [Browsable(false)]
        public CodeSnippet Snippet
        {
            get { return this.snippet; }
        }

        /// <summary>
        /// Gets a value indicating whether [confirm changing].
        /// </summary>
        /// <value><c>true</c> if [confirm changing]; otherwise, <c>false</c>.</value>
        [Browsable(false)]
        public bool ConfirmChanging
        {
            get { return this.confirmChanging; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        [Browsable(true)]
        public string Description
        {
            // Description, Shortcut and Title return an empty string when no snippet is loaded.
            get { return this.snippet == null ? string.Empty : this.snippet.Description; }
        }

        /// <summary>
        /// Gets the shortcut.
        /// </summary>
        /// <value>The shortcut.</value>
        [Browsable(true)]
        public string Shortcut
        {
            get { return this.snippet == null ? string.Empty : this.snippet.Shortcut; }
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        [Browsable(true)]
        public string Title
        {
            get { return this.snippet == null ? string.Empty : this.snippet.Title; }
        }

        /// <summary>
        /// Gets the edit text.
        /// </summary>
        /// <value>The edit text.</value>
        [Browsable(false)]
        public override string EditText
        {
            get 
            { 
                // Editing starts from the same shortcut-or-title text the node displays.
                if (this.snippet == null)
                    return string.Empty;
                return GetText();
            }
        }

        public bool IsShortcutType
        {
            get { return this.isShortcutType; }
            set { this.isShortcutType = value; }
        }

        /// <summary>
        /// Gets the full text.
        /// </summary>
        /// <value>The full text.</value>
        public override string DisplayText
        {
            get { return this.ToString(); }
        }

        /// <summary>
        /// Gets the tool tip.
        /// </summary>
        /// <value>The tool tip.</value>
        public override string ToolTip
        {
            get
            {
                if (this.snippet == null)
                    return string.Empty;
                return this.snippet.Description;
            }
        }

        /// <summary>
        /// Callers check snippet for null first, because this method dereferences it directly.
        /// </summary>
        private string GetText()
        {
            if (IsShortcutType)
                return this.snippet.Shortcut;
            else
                return this.snippet.Title;
        }

        #region Methods

        public override bool ConfirmDeleteNode()
        {
            // The result of the snippet-delete question decides whether deletion goes ahead.
            return ServiceManager.Messages.AskQuestion(null,
                Devart.SytaTor.ZalbeLiaSR.AskSnippetDelete);
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            if (this.snippet == null)
                return string.Empty;

            return GetText();
        }

        /// <summary>
        /// Creates the data object.
        /// </summary>
        /// <returns></returns>
        public override System.Windows.Forms.IDataObject CreateDataObject()
        {
            // A node without a snippet yields no data object, after CheckOK has flagged it.
            if (!CheckOK())
                return null;

            // The data object carries the node under its own format and the snippet under
            // CF_CODE_SNIPPET, so a receiver can take either.
            System.Windows.Forms.DataObject result = new System.Windows.Forms.DataObject(this.dataFormat, this);
            result.SetData("CF_CODE_SNIPPET", this.snippet);
            return result;
        }

        /// <summary>
        /// Returns whether a snippet is loaded and sets overlayIndex to match: 45 with a status
        /// refresh on every call when there is no snippet, and -1 when there is one, refreshing
        /// only if the overlay was something else.
        /// </summary>
        internal bool CheckOK()
        {
            if (this.snippet == null)
            {
                this.overlayIndex = 45;
                this.ParentHierarchy.UpdateNodeStatus(this);
                return false;
            }
            else if (this.overlayIndex != -1)
            {
                this.overlayIndex = -1;
                this.ParentHierarchy.UpdateNodeStatus(this);
            }
            return true;
        }

        /// <summary>
        /// Renames the specified item.
        /// </summary>
        /// <param name="text">The text.</param>
        protected override void Rename(string text)
        {
            XmlTextWriter writer = null;
            try
            {
                // A read-only file is made writable first, so the save below can overwrite it.
                if (Exists)
                {
                    if ((File.GetAttributes(this.Path) & FileAttributes.ReadOnly) != 0)
                    {
                        File.SetAttributes(this.Path, FileAttributes.Normal);
                    }
                }

                // The file is reloaded from disk, so only the chosen element changes and the rest
                // of its XML is written back as read.
                XmlDocument doc = new XmlDocument();
                doc.Load(Path);

                // Only the first Shortcut or Title element is updated, chosen by IsShortcutType.
                if (this.IsShortcutType)
                {
                    doc.GetElementsByTagName("Shortcut")[0].InnerText = text;
                }
                else
                {
                    doc.GetElementsByTagName("Title")[0].InnerText = text;
                }
                // Rewrites the file in UTF-8 with indented formatting.
                writer = new XmlTextWriter(Path, System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                doc.WriteTo(writer);
                writer.Flush();
                // Reached only if the write succeeded; an exception skips this flag and the
                // in-memory update below.
                this.confirmChanging = true;
            }
            finally
            {
                // The writer is closed even when loading or writing throws.
                if (writer != null)
                    writer.Close();
            }

            // The in-memory snippet is brought in line with the file, so the display text shows
            // the new value.
            if (this.snippet != null)
            {
                if (this.IsShortcutType)
                {
                    this.snippet.Shortcut = text;
                }
                else
                {
                    this.snippet.Title = text;
                }
            }

            // Refreshes the node in its hierarchy so the renamed text appears.
            this.ParentHierarchy.UpdateNodeStatus(this);
        }

        /// <summary>
        /// Copies the specified.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Copy(CodeSnippetItem item)
        {
            // Takes both the snippet and the path from item, or clears both when item has no
            // snippet, so the path and the snippet stay paired.
            if (item.Snippet != null)
            {
                this.snippet = (CodeSnippet)item.Snippet.Clone();
                this.Path = item.Path;
            }
            else
            {
                this.snippet = null;
                this.Path = null;
            }
            // NodeObject follows the snippet, including when it is null.
            this.NodeObject = this.snippet;
        }

        /// <summary>
        /// Returns a new node built by the copy constructor and attached to the given parent and
        /// hierarchy instead of this node's own.
        /// </summary>
        public Devart.Shell.INode Clone(Devart.Shell.INode parent, Devart.Shell.IHierarchy parentHierarchy)
        {
            CodeSnippetItem result = new CodeSnippetItem(this);
            result.ParentNode = parent;
            result.ParentHierarchy = parentHierarchy;
            return result;
        }
        #endregion
    }
}
