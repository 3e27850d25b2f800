using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Devart.SytaTor.Core;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Code snippet node in the hierarchy.
    /// </summary>
    internal class CodeSnippetNode : FileItem, ICloneableNode
    {
        #region Fields

        private CodeSnippet codeSnippet;
        private bool isRenamed;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeSnippetNode"/> class from the existing node.
        /// </summary>
        /// <param name="snippetNode">The node for copying</param>
        private CodeSnippetNode(CodeSnippetNode snippetNode)
            : base(snippetNode.Path, 601)
        {
            InitNodeText();

            // A source node with no snippet gives a copy with a null snippet.
            if (snippetNode.Snippet != null)
                codeSnippet = (CodeSnippet)snippetNode.Snippet.Clone();

            NodeObject = codeSnippet;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeSnippetNode"/> class from the specified path.
        /// </summary>
        /// <param name="path">The path to snippet file</param>
        public CodeSnippetNode(string path)
            : base(path, 601)
        {
            InitNodeText();

            // The snippet is loaded only for an existing file; otherwise it stays null and
            // Validate marks the node invalid.
            if (!string.IsNullOrEmpty(path) && Exists)
            {
                CodeSnippet snippet = new CodeSnippet(path);
                codeSnippet = snippet;
                NodeObject = codeSnippet;
            }
        }

        private void InitNodeText()
        {
            confirmDropText = ZalbeLiaSR.CodeSnippets_SnippetDelete;
            objectType = "CodeSnippet";
            dataFormat = "CF_CODE_SNIPPET_NODE";
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the snippet from node.
        /// </summary>
        [Browsable(false)]
        public CodeSnippet Snippet
        {
            get
            {
                return codeSnippet;
            }
        }

        /// <summary>
        /// Is node renamed from Untitled_ to custom snippet name.
        /// </summary>
        [Browsable(false)]
        public bool IsRenamed
        {
            get
            {
                return isRenamed;
            }
        }

        /// <summary>
        /// Gets the description snippet from node.
        /// </summary>
        [Browsable(true)]
        public string Description
        {
            get
            {
                return (codeSnippet == null) ? string.Empty : codeSnippet.Description;
            }
        }

        /// <summary>
        /// Gets the shortcut from node.
        /// </summary>
        [Browsable(true)]
        public string Shortcut
        {
            get
            {
                return (codeSnippet == null) ? string.Empty : codeSnippet.Shortcut;
            }
        }

        /// <summary>
        /// Gets the title snippet from node.
        /// </summary>
        [Browsable(true)]
        public string Title
        {
            get
            {
                return (codeSnippet == null) ? string.Empty : codeSnippet.Title;
            }
        }

        /// <summary>
        /// Gets the name of node.
        /// </summary>
        [Browsable(false)]
        public override string EditText
        {
            get
            {
                if (codeSnippet == null)
                    return string.Empty;

                return codeSnippet.Title;
            }
        }

        #endregion Properties

        /// <summary>
        /// Gets the node text.
        /// </summary>
        public override string Text
        {
            get { return ToString(); }
        }

        /// <summary>
        /// Gets the node ToolTip.
        /// </summary>
        public override string ToolTip
        {
            get
            {
                if (codeSnippet == null)
                    return string.Empty;

                return codeSnippet.Description;
            }
        }

        /// <summary>
        /// Asks the delete node.
        /// </summary>
        /// <returns>Delete node.</returns>
        public override bool ConfirmDeleteNode()
        {
            return ServiceManager.Messages.AskQuestion(null, ZalbeLiaSR.AskSnippetDelete);
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            if (codeSnippet == null)
                return string.Empty;

            return codeSnippet.Title;
        }

        /// <summary>
        /// Creates the data object.
        /// </summary>
        /// <returns>The DataObject instance.</returns>
        public override IDataObject CreateDataObject()
        {
            // A node without a loaded snippet produces no data object, so drag and copy of a
            // missing file yield null.
            if (!Validate())
                return null;

            DataObject dataObject = new DataObject(dataFormat, this);
            // The snippet is stored under a second format next to the node itself, so a drop
            // target can take either the node or the bare snippet.
            dataObject.SetData("CF_CODE_SNIPPET", codeSnippet);
            return dataObject;
        }

        /// <summary>
        /// Returns false and shows the overlay (index 45) when the node holds no snippet, so
        /// callers must not use a failed node for drag or copy; a valid node clears the overlay
        /// only if one was set, avoiding needless status refreshes.
        /// </summary>
        internal bool Validate()
        {
            if (codeSnippet == null)
            {
                overlayIndex = 45;
                ParentHierarchy.UpdateNodeStatus(this);
                return false;
            }
            else if (overlayIndex != -1)
            {
                overlayIndex = -1;
                ParentHierarchy.UpdateNodeStatus(this);
            }
            return true;
        }

        /// <summary>
        /// Renames the specified text.
        /// </summary>
        /// <param name="text">The text.</param>
        protected override void Rename(string text)
        {
            XmlTextWriter snippetWriter = null;
            try
            {
                // The read-only flag is cleared first so the file can be overwritten below; any
                // other attribute bits are reset to Normal as well.
                if (Exists && (File.GetAttributes(Path) & FileAttributes.ReadOnly) != 0)
                    File.SetAttributes(Path, FileAttributes.Normal);

                XmlDocument document = new XmlDocument();
                // Loading with no resolver means no external DTDs or entities are fetched while
                // the snippet file is read.
                document.XmlResolver = null;
                document.Load(Path);

                // Only the first Title element is changed; a file with no Title element makes the
                // indexer return null and the assignment throw before anything is written.
                XmlNode titleNode = document.GetElementsByTagName("Title")[0];
                titleNode.InnerText = text;

                // The writer truncates the file on open, so an error after this point can leave a
                // partial file; the finally block closes it in every case.
                snippetWriter = new XmlTextWriter(Path, Encoding.UTF8);
                snippetWriter.Formatting = Formatting.Indented;

                document.WriteTo(snippetWriter);
                snippetWriter.Flush();

                // Set rename flag to manage the the Untitled_ name.
                isRenamed = true;
            }
            finally
            {
                if (snippetWriter != null)
                    snippetWriter.Close();
            }

            // The in-memory title is updated only after the file write succeeds, so a failed
            // rename leaves the node text unchanged.
            if (codeSnippet != null)
                codeSnippet.Title = text;

            ParentHierarchy.UpdateNodeStatus(this);
        }

        /// <summary>
        /// Merges with the specified node.
        /// </summary>
        /// <param name="source">Merges with the specified node.</param>
        public void Merge(CodeSnippetNode source)
        {
            // Takes a private copy of the source snippet and its path; a source without a snippet
            // leaves this node with a null snippet and null path, which Validate then flags.
            if (source.Snippet != null)
            {
                codeSnippet = (CodeSnippet)source.Snippet.Clone();
                Path = source.Path;
            }
            else
            {
                codeSnippet = null;
                Path = null;
            }

            NodeObject = codeSnippet;
        }

        #region ICloneableNode Members

        /// <summary>
        /// Clones the specified parent node.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="hierarchy">The hierarchy node.</param>
        /// <returns>Copy of the node.</returns>
        public INode Clone(INode parentNode, IHierarchy hierarchy)
        {
            // The copy gets its own cloned snippet, so renaming one node does not change the
            // other's in-memory title.
            CodeSnippetNode cloneNode = new CodeSnippetNode(this);
            cloneNode.ParentNode = parentNode;
            cloneNode.ParentHierarchy = hierarchy;
            return cloneNode;
        }

        #endregion ICloneableNode Members
    }
}
