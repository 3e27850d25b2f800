/*
 * Moves a text buffer to or from a reader or writer in one of four formats, chosen by the
 * FileFormat value given to the constructor. Format a is handled inline through the buffer; the
 * other formats create a printer or reader object that works with the owner.
 */
using System.IO;
using VelneNo.Common;

namespace VelneNo.Editor
{
	internal class FormatTransfer
	{
		private EditorHost2 owner;
		private ITextBuffer lines;
		private FileFormat format;

		public FormatTransfer(EditorHost2 owner, ITextBuffer lines, FileFormat format)
		{
			this.owner = owner;
			this.lines = lines;
			this.format = format;
		}

		public bool WriteTo(TextWriter writer)
		{
			StyledTextPrinter printer = null;
			switch (this.format)
			{
				case FileFormat.a:
					foreach (Line line in this.lines)
					{
						writer.WriteLine(line.pu());
					}

					break;
				case FileFormat.b:
					printer = new RtfWriter();
					break;
				case FileFormat.c:
					printer = new HtmlWriter();
					break;
				case FileFormat.d:
					printer = new SettingsSaver();
					break;
			}

			if (printer != null && owner != null)
				printer.Print(owner, this.lines, writer);
			// True only for formats b, c and d. Format a writes its lines itself and still yields
			// false, and a null owner skips printing without changing the result.
			return !(printer == null);
		}

		public bool ReadFrom(TextReader reader)
		{
			ReaderBase parser = null;
			switch (this.format)
			{
				case FileFormat.a:
					this.lines.LoadFromReader(reader);
					break;
				case FileFormat.b:
					parser = new RtfReader();
					break;
				case FileFormat.c:
					parser = new HtmlReader();
					break;
				case FileFormat.d:
					parser = new MarkdownReader();
					break;
			}

			if (parser != null && owner != null)
				parser.Initialize(owner, reader, null);
			return !(parser == null);
		}
	}
}
