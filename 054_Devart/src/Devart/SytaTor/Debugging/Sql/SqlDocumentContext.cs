using System;
using System.Windows.Forms;
using Devart.Shell;
using System.Drawing;
using Microsoft.CSharp;

namespace Devart.SytaTor.Debugging.Sql
{
	/// <summary>
	/// Holds information about a document.
	/// </summary>
	// Represents the SQL document context.
	public class SqlDocumentContext : IDocumentContext
	{
		string moniker;
		Guid document_id;
		/// <summary>
		/// Stays empty because nothing in this class assigns it; only StatementRange is updated
		/// during a break.
		/// </summary>
		private Rectangle sourceRange = Rectangle.Empty;
		/// <summary>
		/// Location is the start column and line of the current statement, and Size is its width
		/// and line count as produced by the debug program.
		/// </summary>
		private Rectangle statementRange = Rectangle.Empty;

		// Initializes a new instance of the SqlDocumentContext class.
		public SqlDocumentContext(string documentMoniker, Guid editorFactoryId)
		{
			this.moniker = documentMoniker;
			this.document_id = editorFactoryId;
			// The subscription is never removed here, so the shared document service keeps this
			// context alive for as long as that service lives.
			ServiceManager.Documents.DocumentSaved += new DocumentSavedEventHandler(Documents_DocumentSaved);
		}

		// Initializes a new instance of the SqlDocumentContext class.
		public SqlDocumentContext(string documentMoniker)
		{
			this.moniker = documentMoniker;
			ServiceManager.Documents.DocumentSaved += new DocumentSavedEventHandler(Documents_DocumentSaved);
		}

		// Gets a value indicating the source range.
		public Rectangle SourceRange
		{
			get
			{
				return this.sourceRange;
			}
		}

		// Gets a value indicating the statement range.
		public Rectangle StatementRange
		{
			get
			{
				return this.statementRange;
			}
			set
			{
				this.statementRange = value;
			}
		}

		// Gets a value indicating the document.
		public string Document
		{
			get
			{
				return moniker;
			}
		}

		// Gets a value indicating the editor factory Id.
		public Guid EditorFactoryId
		{
			get
			{
				return document_id;
			}
		}

		// Handles the DocumentSaved Event.
		void Documents_DocumentSaved(IDocument document, string oldMoniker)
		{
			// A save under a new name keeps the context pointing at the same document; saves of
			// other documents are ignored because their old moniker differs.
			if (moniker == oldMoniker)
			{
				moniker = document.Moniker;
			}
		}
	}
}
