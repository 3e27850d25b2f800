/*
 * Base for tree nodes tied to a document moniker that can return the document's text. FetchContent
 * prefers the text of an open code editor for the moniker and otherwise reads the file from disk
 * with its detected encoding. It returns null when neither works, tracing any read exception.
 */
using System;
using System.IO;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.ZalbeLia.Refactor.Rename.Models
{
	public abstract class ContentProvidingRefactorTreeNode : RefactorTreeNode
	{
		public abstract string Moniker
		{
			get;
		}

		protected ContentProvidingRefactorTreeNode(string name, ITextAddress address, RefactorTreeNode parent)
			: base(name, address, parent)
		{
		}

		public string FetchContent()
		{
			var textEditor = GetTextEditor(Moniker);
			if (textEditor != null)
				return textEditor.Text;

			if (File.Exists(Moniker))
			{
				try
				{
					using (var sr = new StreamReader(Moniker, FileUtils.GetFileEncoding(Moniker)))
					{
						return sr.ReadToEnd();
					}
				}
				catch (Exception exc)
				{
					Tracer.WriteException(exc);
				}
			}

			return null;
		}

		protected static ITextEditor GetTextEditor(string moniker, string docViewName = "Code")
		{
			var document = ServiceManager.Documents.FindDocument(moniker);
			var documentView = document?.Views.Find(docViewName);

			// Uses the view's control as the editor if it is one, or else a database object
			// editor's inner text editor. Any other control or a missing document gives null.
			if (!(documentView?.Control is ITextEditor textEditor))
			{
				if (!(documentView?.Control is Devart.SytaTor.DbObjects.IDbObjectEditorEx textEditSupport))
					return null;
				textEditor = textEditSupport.TextEditor;
			}
			return textEditor;
		}
	}
}
