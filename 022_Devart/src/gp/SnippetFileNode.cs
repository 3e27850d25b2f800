/*
 * Wraps one snippet file on disk as a node in a tree. The public constructor loads a CodeSnippet
 * from the path, while the copy constructor used by Clone and Assign take the source's snippet
 * through Clone rather than sharing it. Display and edit text come from GetNodeText, which
 * switches between title and shortcut. Rename edits the file's XML first, then mirrors the new
 * value into the in-memory snippet and asks the hierarchy to refresh. ValidateSnippet controls the
 * node's overlay, and CreateDataObject builds drag data only when it passes.
 */
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.Shell;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Devart.Shell.Common;

namespace gp
{
    /// <summary>
    /// Tree node for one snippet file. The node text is the snippet's title, or its shortcut when
    /// shortcut display is on. Snippet stays null when the file was missing at construction, and
    /// Description, Shortcut and Title then return empty.
    /// </summary>
    internal class SnippetFileNode : FileItem, lpQ
    {
        /// <summary>
        /// Null when the file was absent at construction, or after Assign from a node without a
        /// snippet.
        /// </summary>
        private CodeSnippet _snippet;

        /// <summary>
        /// Set only by Rename after the file has been written; nothing in this class clears it.
        /// </summary>
        private bool _isModified;

        /// <summary>
        /// Copied by the copy constructor; Assign leaves it unchanged.
        /// </summary>
        private bool _showShortcut;

        /// <summary>
        /// Does not reread the file; the snippet comes only from the source node, so a source
        /// without a snippet gives a copy without one.
        /// </summary>
        private SnippetFileNode(SnippetFileNode _node)
          : base(_node.Path, 601)
        {
            InitializeNode();
            if (_node.Snippet != null)
            {
                this.Snippet = (CodeSnippet)_node.Snippet.Clone();
            }
            NodeObject = Snippet;
            SetShowShortcut(_node.GetShowShortcut());
        }

        public SnippetFileNode(string path)
          : base(path, 601)
        {
            InitializeNode();
            // Both conditions must hold before the file is parsed; otherwise Snippet and
            // NodeObject keep their defaults.
            if (!string.IsNullOrEmpty(path) && Exists)
            {
                CodeSnippet codeSnippet = new CodeSnippet(path);
                Snippet = codeSnippet;
                NodeObject = Snippet;
            }
        }

        private void InitializeNode()
        {
            // dataFormat is also the format key under which CreateDataObject stores the node
            // itself.
            objectType = "CodeSnippet";
            dataFormat = "CF_CODE_SNIPPET_NODE";
        }

        [Browsable(false)]
        public CodeSnippet Snippet
        {
            get
            {
                return _snippet;
            }
            private set
            {
                _snippet = value;
            }
        }

        [Browsable(false)]
        public bool IsModified
        {
            get
            {
                return _isModified;
            }
            private set
            {
                _isModified = value;
            }
        }

        [Browsable(true)]
        public string Description => Snippet?.Description ?? string.Empty;

        [Browsable(true)]
        public string Shortcut => Snippet?.Shortcut ?? string.Empty;

        [Browsable(true)]
        public string Title => Snippet?.Title ?? string.Empty;

        /// <summary>
        /// Uses GetNodeText(false), so in shortcut mode an empty shortcut gives an empty edit box
        /// instead of the "unassigned (title)" display text.
        /// </summary>
        [Browsable(false)]
        public override string EditText
        {
            get
            {
                if (Snippet == null)
                {
                    return string.Empty;
                }
                return GetNodeText(false);
            }
        }

        public bool GetShowShortcut()
        {
            return _showShortcut;
        }

        public void SetShowShortcut(bool value)
        {
            _showShortcut = value;
        }

        public override string DisplayText => ToString();

        public override string ToolTip => Snippet?.Description ?? string.Empty;

        /// <summary>
        /// Clearing the stored hierarchy after reparenting makes the getter fall back to the new
        /// parent's hierarchy rather than keep a stale one.
        /// </summary>
        public override INode ParentNode
        {
            get
            {
                return base.ParentNode;
            }
            set
            {
                base.ParentNode = value;
                ParentHierarchy = null;
            }
        }

        /// <summary>
        /// The parent's hierarchy wins; the stored value is used only when there is no parent or
        /// the parent has none.
        /// </summary>
        public override IHierarchy ParentHierarchy
        {
            get
            {
                return ParentNode?.ParentHierarchy ?? base.ParentHierarchy;
            }
            set
            {
                base.ParentHierarchy = value;
            }
        }

        protected override string ConfirmDropText => ZalbeLiaSR.CodeSnippets_SnippetDelete;

        /// <summary>
        /// Caller must ensure Snippet is non-null. With shortcut display on, an empty shortcut and
        /// markUnassigned true, the result is Unassigned + " (Title)"; with markUnassigned false
        /// the empty shortcut itself is returned.
        /// </summary>
        private string GetNodeText(bool markUnassigned)
        {
            if (!GetShowShortcut())
            {
                return Snippet.Title;
            }
            if (!(string.IsNullOrEmpty(Snippet.Shortcut) & markUnassigned))
            {
                return Snippet.Shortcut;
            }
            return ZalbeLiaSR.Unassigned + " (" + Snippet.Title + ")";
        }

        public override bool ConfirmDeleteNode()
        {
            return ServiceManager.Messages.AskQuestion(null, ZalbeLiaSR.AskSnippetDelete);
        }

        public override string ToString()
        {
            if (Snippet == null)
            {
                return string.Empty;
            }
            return GetNodeText(true);
        }

        /// <summary>
        /// Returning null when validation fails means no drag data is built for a node without a
        /// snippet.
        /// </summary>
        public override IDataObject CreateDataObject()
        {
            if (!ValidateSnippet())
            {
                return null;
            }
            DataObject dataObject = new DataObject(dataFormat, this);
            dataObject.SetData("CF_CODE_SNIPPET", Snippet);
            return dataObject;
        }

        /// <summary>
        /// Needs ParentHierarchy set. The overlay is reset only when one is shown, so a valid node
        /// causes no status update.
        /// </summary>
        internal bool ValidateSnippet()
        {
            if (Snippet == null)
            {
                overlayIndex = 45;
                ParentHierarchy.UpdateNodeStatus(this);
                return false;
            }
            if (overlayIndex != -1)
            {
                overlayIndex = -1;
                ParentHierarchy.UpdateNodeStatus(this);
            }
            return true;
        }

        /// <summary>
        /// Load and write errors propagate; the writer is still closed, and the snippet and node
        /// status are updated only after a successful write.
        /// </summary>
        protected override void Rename(string text)
        {
            XmlTextWriter xmlTextWriter = null;
            try
            {
                // Read-only is cleared so the file can be rewritten; this replaces all of its
                // attributes with Normal.
                if (Exists && (File.GetAttributes(Path) & FileAttributes.ReadOnly) != 0)
                {
                    File.SetAttributes(Path, FileAttributes.Normal);
                }
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(Path);
                if (GetShowShortcut())
                {
                    XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("Shortcut");
                    // In shortcut mode a missing Shortcut element is created under the first
                    // Header element.
                    XmlNode xmlNode = ((elementsByTagName.Count > 0) ? elementsByTagName[0] : xmlDocument.GetElementsByTagName("Header")[0].AppendChild(xmlDocument.CreateElement("Shortcut")));
                    xmlNode.InnerText = text;
                }
                else
                {
                    // Title mode expects the file to already contain a Title element.
                    XmlNode xmlNode = xmlDocument.GetElementsByTagName("Title")[0];
                    xmlNode.InnerText = text;
                }
                xmlTextWriter = new XmlTextWriter(Path, Encoding.UTF8)
                {
                    Formatting = Formatting.Indented
                };
                xmlDocument.WriteTo(xmlTextWriter);
                xmlTextWriter.Flush();
                IsModified = true;
            }
            finally
            {
                xmlTextWriter?.Close();
            }
            if (Snippet != null)
            {
                if (GetShowShortcut())
                {
                    Snippet.Shortcut = text;
                }
                else
                {
                    Snippet.Title = text;
                }
            }
            ParentHierarchy.UpdateNodeStatus(this);
        }

        /// <summary>
        /// Path and snippet are replaced together, so both are null when the source has no snippet.
        /// </summary>
        public void Assign(SnippetFileNode _node)
        {
            if (_node.Snippet != null)
            {
                Snippet = (CodeSnippet)_node.Snippet.Clone();
                Path = _node.Path;
            }
            else
            {
                Snippet = null;
                Path = null;
            }
            NodeObject = Snippet;
        }

        /// <summary>
        /// ParentNode is assigned before ParentHierarchy because the ParentNode setter clears the
        /// hierarchy; the other order would lose it.
        /// </summary>
        public INode Clone(INode parent, IHierarchy hierarchy)
        {
            return new SnippetFileNode(this)
            {
                ParentNode = parent,
                ParentHierarchy = hierarchy
            };
        }
    }
}
