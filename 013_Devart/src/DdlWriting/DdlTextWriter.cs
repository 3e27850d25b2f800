/*
 * Turns TextWriter output into callbacks and marks where the DDL text begins and ends. The first
 * Write or WriteLine adds a BeginOfDdl item before passing on any text. Finish adds EndOfDdl only
 * if something was written, so an export with no text produces neither marker.
 */
using System;
using System.IO;
using System.Text;
using Devart.SytaTor.SchemaTools;
namespace DdlWriting
{
	internal class DdlTextWriter : TextWriter
	{
		private readonly Encoding encoding;

		/// <summary>
		/// Receives the text; every call from this class passes false for the flag.
		/// </summary>
		private readonly Action<string, bool> writeText;

		private readonly Action<char> writeChar;

		private readonly Action<SchemaExportReaderItem> addItem;

		/// <summary>
		/// Set by the first write and never cleared.
		/// </summary>
		private bool ddlStarted;

		public override Encoding Encoding => encoding;

		public DdlTextWriter(Encoding encoding, Action<string, bool> writeText, Action<char> writeChar, Action<SchemaExportReaderItem> addItem)
		{
			this.encoding = encoding;
			this.writeText = writeText;
			this.writeChar = writeChar;
			this.addItem = addItem;
		}

		public void Start()
		{
		}

		public void Finish()
		{
			if (ddlStarted)
			{
				addItem(new SchemaExportReaderItem(ReaderItemType.EndOfDdl, null));
			}
		}

		public override void Write(string value)
		{
			EnsureDdlStarted();
			writeText(value, false);
		}

		public override void WriteLine()
		{
			EnsureDdlStarted();
			// Uses Environment.NewLine, not the writer's NewLine property, so changing NewLine
			// does not change this output.
			writeText(Environment.NewLine, false);
		}

		public override void Write(char value)
		{
			EnsureDdlStarted();
			writeChar(value);
		}

		private void EnsureDdlStarted()
		{
			if (!ddlStarted)
			{
				addItem(new SchemaExportReaderItem(ReaderItemType.BeginOfDdl, null));
				ddlStarted = true;
			}
		}
	}
}
