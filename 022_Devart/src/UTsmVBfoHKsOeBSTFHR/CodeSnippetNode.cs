/*
 * Represents one code snippet file as a tree node. It loads the snippet from its path when the
 * file exists and exposes the snippet's title, shortcut and description for display and for a
 * property grid. A node without a snippet shows empty text, offers no drag data and gets an
 * overlay through ValidateSnippet. Rename edits the Title element in the file's XML, then the
 * in-memory snippet. CopyFrom and Clone take a source node's snippet through its Clone method.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.ComponentModel;
using Devart.Shell;
using Environment = System.Environment;
using Devart.SytaTor;
using SytaTor = Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
namespace UTsmVBfoHKsOeBSTFHR
{
    internal class CodeSnippetNode : Devart.Shell.Utils.FileItem, FIJWoqfcQIaIOWfCJJZ.ISnippetNodeState
    {
        /// <summary>
        /// Null when the path was empty or the file did not exist at construction, or when the node
        /// was copied from one without a snippet. Every getter checks for this.
        /// </summary>
        private Devart.SytaTor.ZalbeLia.CodeSnippet snippet;
        /// <summary>
        /// Only a Rename that completes without an exception sets this, and nothing here clears it.
        /// </summary>
        private bool isModified;
        
        /// <summary>
        /// Used by Clone. The base gets the source's path and the same 801 value as the public
        /// constructor. NodeObject is assigned even when the source has no snippet, and then it is
        /// null.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        private CodeSnippetNode(CodeSnippetNode source) : base (source.Path, 801)
        {
            InitializeNode();
            if (source.Snippet != null)
            {
                snippet = (Devart.SytaTor.ZalbeLia.CodeSnippet) source.Snippet.Clone();
            }
            NodeObject = snippet;
        }
        
        /// <summary>
        /// Loads a snippet only from an existing file at a non-empty path. Otherwise snippet and
        /// NodeObject stay unset and the node behaves as empty.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public CodeSnippetNode(string path) : base(path, 801)
        {
            InitializeNode();
            if (!string.IsNullOrEmpty(path) && Exists)
            {
                Devart.SytaTor.ZalbeLia.CodeSnippet loadedSnippet = new Devart.SytaTor.ZalbeLia.CodeSnippet(path);
                snippet = loadedSnippet;
                NodeObject = snippet;
            }
        }
        
        /// <summary>
        /// Sets the inherited delete-confirmation text, object type and data format, and both
        /// constructors run it first. CreateDataObject stores the node under this data format.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        private void InitializeNode ( )
        {
            confirmDropText = Devart.SytaTor.ZalbeLiaSR.CodeSnippets_SnippetDelete;
            objectType = @"CodeSnippet";
            dataFormat = @"CF_CODE_SNIPPET_NODE";
        }
        
        [Browsable(false)]
        public CodeSnippet Snippet
        {
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            get
            {
                return snippet;
            }
        }
        
        [Browsable(false)]
        public bool IsModified
        {
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            get
            {
                return isModified;
            }
        }
        
        [Browsable(true)]
        public string Description
        {
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            get
            {
                return (snippet == null) ? string.Empty : snippet.Description;
            }
        }
        
        [Browsable(true)]
        public string Shortcut
        {
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            get
            {
                return (snippet == null) ? string.Empty : snippet.Shortcut;
            }
        }
        
        [Browsable(true)]
        public string Title
        {
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            get
            {
                return (snippet == null) ? string.Empty : snippet.Title;
            }
        }
        
        /// <summary>
        /// Gives the in-place editor the bare title, the same value ToString returns.
        /// </summary>
        [Browsable(false)]
        public override string EditText
        {
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            get
            {
                if (snippet == null)
                {
                    return string.Empty;
                }
                return snippet.Title;
            }
        }
        
        /// <summary>
        /// Goes through ToString, so changing ToString also changes the displayed text.
        /// </summary>
        public override string Text
        {
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            get
            {
                return ToString();
            }
        }
        
        public override string ToolTip
        {
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            get
            {
                if (snippet == null)
                {
                    return string.Empty;
                }
                return snippet.Description;
            }
        }
        
        /// <summary>
        /// Asks the user before deleting and returns the answer.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public override bool ConfirmDeleteNode()
        {
            return ServiceManager.Messages.AskQuestion(null, Devart.SytaTor.ZalbeLiaSR.AskSnippetDelete);
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public override string ToString()
        {
            if (snippet == null)
            {
                return string.Empty;
            }
            return snippet.Title;
        }
        
        /// <summary>
        /// Returns null instead of data for a node without a snippet. Otherwise the data object
        /// holds the node under its own format and the snippet under CF_CODE_SNIPPET.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public override IDataObject CreateDataObject()
        {
            if (!ValidateSnippet())
            {
                return null;
            }
            DataObject dataObject = new DataObject(dataFormat, this);
            dataObject.SetData(@"CF_CODE_SNIPPET", snippet);
            return dataObject;
        }
        
        /// <summary>
        /// When the snippet is missing, sets overlayIndex to 57 and refreshes the node in its
        /// hierarchy. For a valid snippet it resets a leftover overlay to -1 and refreshes only
        /// when the value actually changed, so repeated calls on a valid node do not refresh again.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        internal bool ValidateSnippet ( )
        {
            if (snippet == null)
            {
                overlayIndex = 57;
                ParentHierarchy.UpdateNodeStatus (  this );
                return false;
            }
            else if (overlayIndex != -1)
            {
                overlayIndex = -1;
                ParentHierarchy.UpdateNodeStatus (  this );
            }
            return true;
        }
        
        /// <summary>
        /// Writes the new title to the file on disk first, and only after that updates
        /// snippet.Title and the node display. If loading or saving throws, the exception
        /// propagates and the writer is still closed. In that case the in-memory title and
        /// isModified stay as they were.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        protected override void Rename(string newTitle)
        {
            System.Xml.XmlTextWriter writer = null;
            try
            {
                if (Exists && (System.IO.File.GetAttributes(Path) & System.IO.FileAttributes.ReadOnly) != 0)
                {
                    // Setting the attributes to Normal also clears any other file attributes, not
                    // just ReadOnly.
                    System.IO.File.SetAttributes(Path, System.IO.FileAttributes.Normal);
                }
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                // A null resolver keeps XmlDocument from fetching external DTDs or entities while
                // loading.
                document.XmlResolver = null;
                document.Load(Path);
                // Only the first Title element changes. A file without a Title element fails here,
                // because the indexer returns null.
                document.GetElementsByTagName (@"Title")[0].InnerText = newTitle;
                // The whole file is rewritten as indented UTF-8.
                writer = new System.Xml.XmlTextWriter(Path, System.Text.Encoding.UTF8);
                writer.Formatting = System.Xml.Formatting.Indented;
                document.WriteTo (  writer );
                writer.Flush();
                isModified = true;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
                
            }
            if (snippet != null)
            {
                snippet.Title = newTitle;
            }
            ParentHierarchy.UpdateNodeStatus (  this );
        }
        /// <summary>
        /// Takes the source's path and a clone of its snippet, or sets both to null when the source
        /// has none. isModified and overlayIndex are left unchanged.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public void CopyFrom(CodeSnippetNode source)
        {
            if (source.Snippet != null)
            {
                snippet = (CodeSnippet) source.Snippet.Clone();
                Path = source.Path;
            }
            else
            {
                snippet = null;
                Path = null;
            }
            NodeObject = snippet;
        }
        /// <summary>
        /// Copies the node through the private constructor, then attaches the copy to the given
        /// parent node and hierarchy rather than to the original's.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public INode Clone ( INode parentNode, IHierarchy parentHierarchy )
        {
            CodeSnippetNode clone = new CodeSnippetNode(this);
            clone.ParentNode = parentNode;
            clone.ParentHierarchy = parentHierarchy;
            return clone;
        }
    }
}
