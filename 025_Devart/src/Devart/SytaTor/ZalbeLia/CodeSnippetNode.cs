/*
 * Represents a code snippet file as a node in a tree hierarchy. When the file exists, the node
 * loads a CodeSnippet from its path and shows the snippet's title, description and shortcut.
 * Before building drag data, Validate checks that a snippet is loaded and updates the node's
 * overlay icon. Renaming rewrites the Title element in the file, then updates the loaded snippet.
 * Clone and Merge copy the snippet from another node.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using XmlDocument = System.Xml.XmlDocument;
using Devart.Shell;
using Devart.Shell.Common;
using FileItem = Devart.SytaTor.UI.FindReplace.FileItem;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;

namespace Devart.SytaTor.ZalbeLia
{
	#region CodeSnippetNode

	internal class CodeSnippetNode : FileItem, ICloneableNode
	{
		const string TitleTag = "Title";
		CodeSnippet snippet;
		bool renamed;

		/// <summary>
		/// Used only by Clone; it clones the source's snippet instead of sharing the reference, and
		/// a null snippet stays null.
		/// </summary>
		private CodeSnippetNode(CodeSnippetNode snippetNode)
			: base(snippetNode.Path, 601)
		{
			InitializeNode();

			if (snippetNode.Snippet != null)
				snippet = (CodeSnippet)snippetNode.Snippet.Clone();

			NodeObject = snippet;
		}

		public CodeSnippetNode(string path) : base(path, 601)
		{
			InitializeNode();

			// An empty path or missing file leaves snippet null, so Validate later marks the node
			// with the red overlay.
			if (!string.IsNullOrEmpty(path) && Exists)
			{
				CodeSnippet backup = new CodeSnippet(path);
				snippet = backup;
				NodeObject = snippet;
			}
		}

		void InitializeNode()
		{
			confirmDropText = ZalbeLiaSR.CodeSnippets_SnippetDelete;
			objectType = "CodeSnippet";
			dataFormat = "CF_CODE_SNIPPET_NODE";
		}

		#region Properties

		[Browsable(false)]
		public CodeSnippet Snippet { get { return snippet; } }
		[Browsable(false)]
		public bool IsRenamed { get { return renamed; } }
		[Browsable(true)]
		public string Description { get { return snippet?.Description; } }
		[Browsable(true)]
		public string Shortcut { get { return snippet?.Shortcut; } }
		[Browsable(true)]
		public string Title { get { return snippet?.Title; } }

		[Browsable(false)]
		public override String EditText 
		{
            get
            {
                return (snippet == null) ? string.Empty : snippet.Title;
            }
		}

		public override string Text 
		{ 
			get { return ToString(); } 
		}
        public override String ToolTip
        {
            get { return (snippet == null) ? string.Empty : snippet.Description; }
        }

		#endregion

		#region Methods
		public override bool ConfirmDeleteNode()
		{
			return ServiceManager.Messages.AskQuestion(null, ZalbeLiaSR.AskSnippetDelete);
		}

		public override string ToString()
		{
			return (snippet == null) ? string.Empty : snippet.Title;
		}

		public override IDataObject CreateDataObject()
		{
			// With no snippet loaded the node offers no data object, so it cannot be dragged or
			// copied.
			if (!Validate())
				return null;

			// The data object carries the node under its own format and the snippet under a second
			// format.
			DataObject requiredObject = new DataObject(dataFormat, this);
			requiredObject.SetData("CF_CODE_SNIPPET", snippet);
			return requiredObject;
        }

        internal bool Validate()
        {
            if (snippet == null)
            {
                overlayIndex = (int)ExplorerOverlayIcon.StripedRedCircle;
                ParentHierarchy.UpdateNodeStatus(this);
                return false;
            }
            // The hierarchy is notified only when the overlay actually changes.
            if (overlayIndex != (int)ExplorerOverlayIcon.None)
            {
                overlayIndex = (int)ExplorerOverlayIcon.None;
                ParentHierarchy.UpdateNodeStatus(this);
            }
            return true;
        }

        protected override void Rename(string text)
		{
			XmlTextWriter xtw = null;
			try
			{
                if (Exists)
                {
                    FileAttributes attribs = File.GetAttributes(Path);

                    // Setting Normal clears the read-only flag so the writer can overwrite the
                    // file; it also drops any other attributes.
                    if ((attribs & FileAttributes.ReadOnly) != 0)
                        File.SetAttributes(Path, FileAttributes.Normal);
                }

				XmlDocument data = new XmlDocument();
				data.XmlResolver = null;
				data.Load(Path);
				// Only the first Title element changes; if none exists, indexing yields null, the
				// assignment throws, and nothing is written.
				data.GetElementsByTagName(TitleTag)[0].InnerText = text;

				xtw = new XmlTextWriter(Path, Encoding.UTF8);
				xtw.Formatting = Formatting.Indented;
				data.WriteTo(xtw);
				xtw.Flush();

				renamed = true;
			}
			finally
			{
				// The writer is closed even when loading or writing fails; the exception still
				// propagates past the title update below.
				if (xtw != null)
					xtw.Close();
			}
			
			// The in-memory title changes only after the file write succeeded.
			if (snippet != null)
				snippet.Title = text;
			
			ParentHierarchy.UpdateNodeStatus(this);
		}

		public void Merge(CodeSnippetNode source)
		{
			if (source.Snippet != null)
			{
				snippet = (CodeSnippet)source.Snippet.Clone();
				Path = source.Path;
			}
			else
			{
				// A source without a snippet also clears the path.
				snippet = null;
				Path = null;
			}
			NodeObject = snippet;
		}

		#region ICloneableNode Members
		public INode Clone(INode parentNode, IHierarchy hierarchy)
		{
			CodeSnippetNode node = new CodeSnippetNode(this);
			// The copy constructor does not set the parent or hierarchy, so they are assigned
			// here.
			node.ParentNode = parentNode;
			node.ParentHierarchy = hierarchy;
			return node;
		}
		#endregion

		#endregion Methods
	}

	#endregion CodeSnippetNode
}
