/*
 * Expands a code snippet into text ready for insertion. Generate collects every occurrence of
 * every substitution as a SnippetMacros range and sorts the ranges by start. It builds the text
 * with re-indented line breaks, shifting ranges for the wider breaks. It then walks the ranges
 * left to right, cutting each placeholder and inserting its value while a running offset keeps
 * later ranges aligned. CARET or END mark the cursor, predefined macros are replaced and dropped,
 * and literals get their default value and are kept as document-offset ranges. Derived classes
 * supply the user and server values and may extend the predefined list.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Text;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell;
using Devart.SytaTor.Utils;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// One placeholder occurrence: its substitution id, start offset and length. End is exclusive,
    /// Start + Length.
    /// </summary>
    public class SnippetMacros
	{
		private readonly string id;
		private int start;
		private int length;

		public SnippetMacros(string id, int start, int length)
		{
			this.id = id;
			this.Start = start;
			this.Length = length;
		}

		public string Id => id;

		public int Start { get => start; private set => start = value; }

		public int Length { get => length; set => length = value; }

		public int End => Start + Length;

		/// <summary>
		/// Offset may be negative, which shifts the range left.
		/// </summary>
		public void Move(int offset)
		{
			Start += offset;
		}

	}

	public class SnippetGenerateResult
	{

		public SnippetGenerateResult(string text, int cursorOffset, List<SnippetMacros> macroses)
		{
			Text = text;
			CursorOffset = cursorOffset;
			Macroses = macroses;
		}

		public string Text { get; }

		public int CursorOffset { get; }

		/// <summary>
		/// Holds only the literal ranges that survived Generate, already converted to document
		/// offsets.
		/// </summary>
		public List<SnippetMacros> Macroses { get; }
	}

	public abstract class SnippetGenerator
	{

		protected const string Database = "DB";

		private readonly IIocContainer iocContainer;
		/// <summary>
		/// Filled in the constructor through a virtual call, which runs before a derived
		/// constructor body. Overrides therefore cannot rely on their own fields being set.
		/// </summary>
		protected readonly List<SnippetSubstitution> predefinedMacroses;


		public SnippetGenerator(IIocContainer container)
		{
			this.iocContainer = container;
			this.predefinedMacroses = new List<SnippetSubstitution>();
			this.InitPredefinedMacroses(predefinedMacroses);
		}

		protected abstract string GetCurrentUser(IZalbeLiaEnvironmentDescriptor environment);

		protected abstract string GetServer(IZalbeLiaEnvironmentDescriptor environment);

		public IEnumerable<SnippetSubstitution> PredefinedMacroses
		{
			get
			{
				return predefinedMacroses;
			}
		}

		public SnippetGenerateResult Generate(CodeSnippet snippet, Point position, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment)
		{
			int startOffset = host.LineColumnToOffset(position);
			int cursorOffset = -1;
			List<SnippetMacros> ranges = CalculateRanges(snippet);
			// Left-to-right order is required because the running offset in the loop below only
			// accounts for ranges that precede the current one.
			ranges.Sort((SnippetMacros range1, SnippetMacros range2) => range1.Start - range2.Start);

			StringBuilder snippetText = CreateSnippetText(snippet, position, ranges, host);
			
			// Cache keyed by upper-case id, holding the value and whether the range is dropped.
			// Each id is computed once, case-insensitively, so every occurrence gets the same
			// value.
			SortedList<string, Tuple<string, bool>> macroValues = new SortedList<string, Tuple<string, bool>>();

			int offset = 0;
			for (int i = 0; i < ranges.Count; i++)
			{
				SnippetMacros range = ranges[i];
				// Applies the shift caused by earlier replacements before cutting this placeholder
				// out.
				range.Move(offset);
				snippetText.Remove(range.Start, range.Length);

				bool removeRange = true;
				int newLength = 0;
				if (IsEndMacroses(range))
				{
					// The marker text is removed with nothing inserted, and the range is dropped
					// because removeRange stays true.
					cursorOffset = range.Start;
				}
				else
				{
					Tuple<string, bool> macroValue;
					if (!macroValues.TryGetValue(range.Id.ToUpperInvariant(), out macroValue))
					{
						string value = GetPredefinedMacroValue(range, environment);
						if (value == null)
						{
							//not internal macros, check if literal
							value = (snippet.GetSubstitution(range.Id) as SnippetLiteral)?.DefaultValue;
							// A literal range is kept even without a default value; it then
							// inserts nothing and ends with length 0.
							removeRange = false;
						}
						macroValue = macroValues[range.Id.ToUpperInvariant()] = new Tuple<string, bool>(value, removeRange);
					}
					else
					{
						removeRange = macroValue.Item2;
					}
					if (macroValue.Item1 != null)
					{
						snippetText.Insert(range.Start, macroValue.Item1);
						newLength = macroValue.Item1.Length;
					}
				}
				if (removeRange)
				{
					// Decrementing i makes the next pass handle the element that slid into this
					// index.
					ranges.RemoveAt(i--);
				}

				// For example, a 6-character placeholder replaced by a 10-character value moves
				// every later range right by 4.
				offset += newLength - range.Length;
				range.Length = newLength;
				// Converts the range to a document offset; dropped ranges are updated too but are
				// no longer in the list.
				range.Move(startOffset);
			}
			// Without a cursor marker, the cursor goes to the end of the inserted text.
			cursorOffset = (cursorOffset == -1 ? snippetText.Length : cursorOffset) + startOffset;
			return new SnippetGenerateResult(snippetText.ToString(), cursorOffset, ranges);
		}

		protected string GetConnectionProperty(IZalbeLiaEnvironmentDescriptor environment, string propertyName)
		{
			IDataConnectionSupport connection = GetConnectionSupport(environment);
			// Returns an empty string when there is no connection or the server does not support
			// the property.
			if(connection == null || !connection.ServerInformation.IsPropertySupported(propertyName))
            {
				return string.Empty;
            }

			return (string) connection.ServerInformation.GetProperty(propertyName);
		}

		protected IDataConnectionSupport GetConnectionSupport(IZalbeLiaEnvironmentDescriptor environment)
		{
			return environment.ConnectionSupport;
		}

		protected string GetDatabase(IZalbeLiaEnvironmentDescriptor environment)
		{
			var owners = environment.GetDefaultOwners(Point.Empty);
			string database = owners.GetCurrentOwner(DeclarationType.Database);
			// An empty owner, or one equal to this fixed identifier string, falls back to the
			// connection's database, or to an empty string without a connection.
			if(string.IsNullOrEmpty(database) || database.Equals("FC7E87D4-D48E-47A1-B2DE-5F801EFB786B"))
            {
				IDataConnectionSupport connection = GetConnectionSupport(environment);
				database = connection != null ? connection.Database : string.Empty;
			}

			return iocContainer.Resolve<ISchemaObjectNameConverter>().
				Validate(database, ValidateOptions.ServerValidation);
		}

		protected virtual string GetPredefinedMacroValue(SnippetMacros macros, IZalbeLiaEnvironmentDescriptor environment)
		{
			// Matching is case-insensitive, and null means "not predefined". DATE and TIME use the
			// local clock, as year-month-day and 24-hour time.
			switch (macros.Id.ToUpperInvariant())
			{
			case "DATE":
				return DateTime.Now.ToString("yyyy-MM-dd");
			case "TIME":
				return DateTime.Now.ToString("HH:mm:ss");
			case "USER":
				return GetCurrentUser(environment);
			case Database:
				return GetDatabase(environment);
			case "SERVER":
				return GetServer(environment);
			default:
				return null;
			}
		}

		protected virtual void InitPredefinedMacroses(List<SnippetSubstitution> predefinedMacroses)
		{
			predefinedMacroses.Add(new SnippetSubstitution("CARET", ZalbeLiaSR.CursorTooltip));
			predefinedMacroses.Add(new SnippetSubstitution("DATE", ZalbeLiaSR.DateTooltip));
			predefinedMacroses.Add(new SnippetSubstitution("TIME", ZalbeLiaSR.TimeTooltip));
			predefinedMacroses.Add(new SnippetSubstitution("USER", ZalbeLiaSR.UserTooltip));
			predefinedMacroses.Add(new SnippetSubstitution(Database, ZalbeLiaSR.DatabaseTooltip));
			predefinedMacroses.Add(new SnippetSubstitution("SERVER", ZalbeLiaSR.ServerTooltip));
		}

		/// <summary>
		/// Both CARET and END position the cursor.
		/// </summary>
		private bool IsEndMacroses(SnippetMacros macros)
		{
			string upperId = macros.Id.ToUpperInvariant();
			return upperId == "CARET" || upperId == "END";
		}

		private StringBuilder CreateSnippetText(CodeSnippet snippet, Point position, List<SnippetMacros> ranges, IZalbeLiaWindowHost host)
		{
			StringBuilder result = new StringBuilder();
			string[] lines = Unescape(snippet.Code).Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
			string newLineText = SnippetNewLineText(host, position);
			// Each entry is the start offset of a line in the unexpanded text, counting
			// Environment.NewLine after every line.
			int[] lineOffsets = new int[lines.Length];
			int newLineLength = Environment.NewLine.Length;
			int lineStart = 0;
			for (int i = 0; i < lines.Length; i++)
			{
				lineOffsets[i] = lineStart;
				if (i != 0)
				{
					// Joins lines with a newline plus indentation, so continuation lines align
					// with the insertion column.
					result.Append(newLineText);
				}
				string line = lines[i];
				lineStart += line.Length + newLineLength;
				result.Append(line);
			}
			
			foreach (SnippetMacros range in ranges)
			{
				int lineIndex = 0;
				for (int j = 0; j < lineOffsets.Length; j++)
				{
					// Finds the line containing the range start: the last line whose start offset
					// does not exceed it.
					if (lineOffsets[j] <= range.Start && (j + 1 == lineOffsets.Length || lineOffsets[j + 1] > range.Start))
					{
						lineIndex = j;
						break;
					}
				}
				// Each preceding break grew by the indent width. With a two-character newline and
				// 4 spaces of indent, a range on line index 2 moves right by 2 * 4 = 8.
				range.Move(lineIndex * (newLineText.Length - newLineLength));
			}
			return result;
		}

		/// <summary>
		/// Produces one range per occurrence, unsorted; Generate sorts them.
		/// </summary>
		private List<SnippetMacros> CalculateRanges(CodeSnippet snippet)
		{
			List<SnippetMacros> result = new List<SnippetMacros>();
			foreach (SnippetSubstitution substitution in snippet.Substitutions)
			{
				foreach (SubstitutionMatch position in substitution.Positions)
				{
					result.Add(new SnippetMacros(substitution.Id, position.Position, position.Length));
				}
			}
			return result;
		}

		private string SnippetNewLineText(IZalbeLiaWindowHost host, Point position)
		{
			StringBuilder builder = new StringBuilder(Environment.NewLine);
			// The insertion column becomes the number of spaces appended after each newline;
			// column 0 adds none.
			int columnPosition = MiscUtils.GetColumnPosition(host.Lines, position);
			if (columnPosition > 0)
			{
				builder.Append(new string(' ', columnPosition));
			}
			
			return builder.ToString();
		}

		private string Unescape(string value)
		{
			return value.Replace("\\$", "$");
		}
	}
}
