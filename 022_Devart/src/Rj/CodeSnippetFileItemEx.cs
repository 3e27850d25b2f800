/*
 * Wraps one code snippet file as a browser tree node, loading a CodeSnippet from the path when the
 * file exists and exposing its title, shortcut and description for display and the property grid.
 * The Opened flag decides which snippet field the node shows and edits: the Shortcut when true,
 * the Title otherwise. Renaming rewrites that field in the snippet's XML file and then in the
 * in-memory snippet. Dragging goes through ValidateSnippet, which also refreshes the node's
 * overlay through ParentHierarchy. Clone and Assign build copies of a node from another item.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using System.ComponentModel;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;

namespace Rj
{
	internal class CodeSnippetFileItemEx : FileItem, INodeOpenable
    {
        #region Private members

        private CodeSnippet snippet;
        private bool needSave;
        private bool opened;

        /// <summary>
        /// Copy constructor behind Clone; it stores a clone of the source's snippet, or leaves
        /// snippet null when the source has none, and carries Opened over so the copy shows the
        /// same field.
        /// </summary>
        private CodeSnippetFileItemEx(CodeSnippetFileItemEx item) : base(item.Path, 601)
        {
            Configure();
            
            if (item.Snippet != null)
                this.snippet = (CodeSnippet)item.Snippet.Clone();
            this.NodeObject = snippet;
            this.Opened = item.Opened;
        }

        #endregion

        #region Constructors
        public CodeSnippetFileItemEx(string fileName) : base(fileName, 601)
        {
            Configure();

            // The snippet is loaded only when a path is given and the file exists; otherwise
            // snippet stays null, so EditText, ToolTip and ToString return empty strings and
            // CreateDataObject returns null.
            if (!String.IsNullOrEmpty(fileName) && Exists)
            {
                CodeSnippet snippetEx = new CodeSnippet(fileName);
                this.snippet = snippetEx;
                this.NodeObject = snippet;
            }
        }
        /// <summary>
        /// Setup shared by both constructors; dataFormat set here is the format under which
        /// CreateDataObject stores the node itself.
        /// </summary>
        private void Configure()
        {
            confirmDropText = ZalbeLiaSR.CodeSnippets_SnippetDelete;
            objectType = "CodeSnippet";
            dataFormat = "CF_CODE_SNIPPET_NODE";
        }
        #endregion

        #region Public properties

        [Browsable(false)]
        public CodeSnippet Snippet => snippet;
        
        [Browsable(false)]
        public bool NeedSave => needSave;

        [Browsable(true)]
        public string Description => snippet?.Description;

        [Browsable(true)]
        public string Shortcut => snippet?.Shortcut;
        [Browsable(true)]
        public string Title => snippet?.Title;

        #endregion

        #region Public overridden properties
        [Browsable(false)]
        public override string EditText
        {
            get
            {
                if (snippet == null)
                    return String.Empty;
                return GetDisplayText();
            }
        }

        /// <summary>
        /// Selects the field used by GetDisplayText and Rename: true means Shortcut, false means
        /// Title.
        /// </summary>
        public bool Opened { get => opened; set => opened = value; }

        public override string DisplayText => ToString();

        public override string ToolTip
        {
            get
            {
                if (snippet == null)
                    return String.Empty;
                return snippet.Description;
            }
        }

        /// <summary>
        /// Reads snippet without a null check, so callers check it first, as EditText and ToString
        /// do.
        /// </summary>
        private string GetDisplayText()
        {
            if (!Opened)
                return snippet.Title;
            return snippet.Shortcut;
        }
        
        #endregion

        #region Public mehods
        public override bool ConfirmDeleteNode()
        {
            return ServiceManager.Messages.AskQuestion(null, ZalbeLiaSR.AskSnippetDelete);
        }
        public override String ToString()
        {
            if (snippet == null)
                return String.Empty;
            return GetDisplayText();
        }

        public override IDataObject CreateDataObject()
        {
            if (!ValidateSnippet())
                return null;
            // The node goes under dataFormat and the snippet under its own format, so a drop
            // target can take either one.
            DataObject result = new DataObject(dataFormat, this);

            result.SetData("CF_CODE_SNIPPET", snippet);

            return result;
        }
        #endregion

        internal bool ValidateSnippet()
        {
            // A null snippet sets overlay 45 and refreshes the node; otherwise the overlay is
            // reset to -1, refreshing only when it was set, so repeated valid calls do not trigger
            // status updates.
            if (snippet == null)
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

        protected override void Rename(string text)
        {
            XmlTextWriter writer = null;

            try
            {
                // Setting Normal clears the read-only flag, and any other attributes, so the file
                // can be rewritten below.
                if (this.Exists && ((File.GetAttributes(Path) & FileAttributes.ReadOnly) != 0))
                    File.SetAttributes(Path, FileAttributes.Normal);
            
                XmlDocument document = new XmlDocument();
                // With no resolver, loading does not fetch external resources the XML refers to.
                document.XmlResolver = null;
                document.Load(Path);

                // Only the first Shortcut or Title element is changed, matching the field chosen
                // by Opened.
                if (Opened)
                    document.GetElementsByTagName("Shortcut")[0].InnerText = text;
                else
                    document.GetElementsByTagName("Title")[0].InnerText = text;

                writer = new XmlTextWriter(Path, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                document.WriteTo(writer);
                writer.Flush();
                // Marks the item as changed; NeedSave exposes this flag.
                needSave = true;
            } finally
            {
                // The writer is closed even when loading or writing throws; an exception then
                // skips the snippet update below, so memory changes only after the file was
                // written.
                if (writer != null)
                    writer.Close();
            }

            if (snippet != null)
            {
                if (Opened)
                    snippet.Shortcut = text;
                else
                    snippet.Title = text;
            }
            ParentHierarchy.UpdateNodeStatus(this);
        }

        /// <summary>
        /// Takes the snippet and path from another item; an item without a snippet clears both
        /// here. Opened is left unchanged.
        /// </summary>
        public void Assign(CodeSnippetFileItemEx item)
        {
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
            this.NodeObject = snippet;
        }

        /// <summary>
        /// The parent node and hierarchy must be set on the copy because ValidateSnippet and Rename
        /// call ParentHierarchy.UpdateNodeStatus.
        /// </summary>
        public INode Clone(INode parentItem, IHierarchy parentHierarchy)
        {
            CodeSnippetFileItemEx result = new CodeSnippetFileItemEx(this);
            result.ParentNode = parentItem;
            result.ParentHierarchy = parentHierarchy;

            return result;
        }

    }
}
