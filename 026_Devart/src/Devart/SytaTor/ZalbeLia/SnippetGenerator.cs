/*
 * Expands a code snippet into the text to insert at a caret position. The snippet body is first
 * re-indented to the insertion column, and the macro ranges are shifted to match. Each macro
 * occurrence is then replaced in start order by a predefined value or a literal's default, with a
 * running delta correcting later ranges. Subclasses supply the predefined macros, their values,
 * and the test for the caret macro. The result holds the final text, the absolute caret offset,
 * and the remaining ranges in document offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Devart.Shell;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public abstract class SnippetGenerator
	{
		private IIocContainer container;

		#region .ctor
		[MethodImpl(MethodImplOptions.NoInlining)]
public SnippetGenerator(IIocContainer container)
		{
			this.Container = container;
		}
		#endregion

		#region Properties
		protected IIocContainer Container
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
get { return container; }
			[MethodImpl(MethodImplOptions.NoInlining)]
private set { container = value; }
		}
		#endregion

		#region Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
public SnippetSubstitution GetSubstitutionById(string id)
		{
			// Case-insensitive linear search that returns the first match, or null when no
			// predefined macro has this id.
			foreach (SnippetSubstitution predefinedMacros in PredefinedMacroses)
				if (predefinedMacros.Id.Equals(id, StringComparison.InvariantCultureIgnoreCase))
					return predefinedMacros;
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public SnippetGenerateResult Generate(CodeSnippet snippet, Point position, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment)
		{
			// Absolute document offset of the insertion point; it is added to every kept range and
			// to the caret at the end.
			int startOffset = host.LineColumnToOffset(position);
			int cursorOffset = -1;
			List<SnippetMacros> ranges = GetSnippetMacroList(snippet);
			// Start order lets one running delta fix every later range after an earlier
			// replacement changes the text length.
			ranges.Sort((range1, range2) => range1.Start - range2.Start);
			StringBuilder sb = BuildSnippetString(snippet, position, ranges, host);
			Dictionary<string, string> substMap = new Dictionary<string, string>();
			// Cumulative length change so far: replacing an 8-character macro at 5 with "abc"
			// gives -5, so a range at 20 moves to 15.
			int caretOffset = 0;
			for (int i = 0; i < ranges.Count; i++)
			{
				SnippetMacros range = ranges[i];
				range.Move(caretOffset);
				sb.Remove(range.Start, range.Length);

				SnippetLiteral literal = null;
				int newMacroLen = 0;
				
				if (IsCaretMacros(range))
				{
					// Caret position relative to the snippet text; the range is dropped so it is
					// not returned as editable, and i-- keeps the loop on the next element.
					cursorOffset = range.Start;
					ranges.RemoveAt(i--);
				}
				else if (IsUnusedMacros(range))
				{
					ranges.RemoveAt(i--);
				}
				else
				{
					bool isPredefined = false;
					string value;
					// A repeated id reuses the cached value so every occurrence gets identical
					// text; isPredefined is recomputed only to decide removal.
					if (substMap.TryGetValue(range.Id, out value))
						isPredefined = this.GetSubstitutionById(range.Id) != null;
					else
					{
						if (this.GetSubstitutionById(range.Id) != null)
						{
							isPredefined = true;
							substMap[range.Id] = value = this.GetPredefinedMacroValue(range, environment);
						}
						else if ((literal = snippet.GetSubstitution(range.Id) as SnippetLiteral) != null)
						{
							substMap[range.Id] = value = literal.DefaultValue;
						}
					}

					// A null value, meaning the id is neither predefined nor a literal, leaves the
					// macro text removed and the range kept with length 0.
					if (value != null)
					{
						sb.Insert(range.Start, value);
						newMacroLen = value.Length;
						// Predefined ranges are dropped, so only literal ranges stay navigable.
						if (isPredefined)
							ranges.RemoveAt(i--);
					}
				}

				// range.Length still holds the old length here, so the delta is new minus old; the
				// range is then converted to a document offset.
				caretOffset += newMacroLen - range.Length;
				range.Length = newMacroLen;
				range.Move(startOffset);
			}
			// With no caret macro the caret goes just after the inserted text.
			cursorOffset = (cursorOffset == -1 ? sb.Length : cursorOffset) + startOffset;
			return new SnippetGenerateResult(sb.ToString(), cursorOffset, ranges);
		}
		#endregion

		/// <summary>
		/// The default keeps every macro; subclasses override this to drop some macros.
		/// </summary>
		protected virtual bool IsUnusedMacros(SnippetMacros macros)
		{
			return false;
		}

		public abstract List<SnippetSubstitution> PredefinedMacroses { get; }

		#region Private members

		protected abstract string GetPredefinedMacroValue(SnippetMacros macros, IZalbeLiaEnvironmentDescriptor environment);

		protected abstract bool IsCaretMacros(SnippetMacros macros);

		[MethodImpl(MethodImplOptions.NoInlining)]
protected IDataConnectionSupport GetConnectionSupport(IZalbeLiaEnvironmentDescriptor environment)
		{
			IConnectable connectable = environment as IConnectable;
			if (connectable == null)
				return null;
			return connectable.ConnectionSupport;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
protected string GetConnectionProperty(IZalbeLiaEnvironmentDescriptor environment, string propertyName)
		{
			var connectionSupport = GetConnectionSupport(environment);
			// Returns an empty string when no connection exists or the server does not support the
			// property.
			if (connectionSupport == null || !connectionSupport.ServerInformation.IsPropertySupported(propertyName))
				return string.Empty;

			return (string)connectionSupport.ServerInformation.GetProperty(propertyName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
protected string GetDatabase(IZalbeLiaEnvironmentDescriptor environment)
		{
			// Uses the environment's default database first, falls back to the connection's
			// database when that is empty, then passes the name through the name converter.
			string database = environment.GetDefaultOwners(Point.Empty)[DeclarationType.Database];
			if (String.IsNullOrEmpty(database))
			{
				IDataConnectionSupport connectionSupport = GetConnectionSupport(environment);
				if (connectionSupport != null)
					database = connectionSupport.Database;
			}
			return Container.Resolve<ISchemaObjectNameConverter>()
				.Validate(database, ValidateOptions.UnquotedName | ValidateOptions.QuotedName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
private List<SnippetMacros> GetSnippetMacroList(CodeSnippet snippet)
		{
			List<SnippetMacros> snippetRanges = new List<SnippetMacros>();
			// One range per occurrence of each substitution, in offsets of the raw snippet code.
			foreach (SnippetSubstitution subst in snippet.Substitutions)
				foreach (SubstitutionMatch match in subst.Positions)
					snippetRanges.Add(new SnippetMacros(subst.Id, match.Position, match.Length));
			return snippetRanges;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
private StringBuilder BuildSnippetString(CodeSnippet snippet, Point position, List<SnippetMacros> ranges, IZalbeLiaWindowHost host)
		{
			StringBuilder sb = new StringBuilder();

			// Only Environment.NewLine separates lines, so other line endings stay inside a single
			// line.
			string[] lineArray = snippet.Code.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
			string indent = GetIndent(host, position);

			int[] linePositions = new int[lineArray.Length];
			int nCurPos = 0;
			int delimLen = Environment.NewLine.Length;

			for (int i = 0; i < lineArray.Length; i++)
			{
				// Start offset of line i in the original code, used below to find which line holds
				// each macro.
				linePositions[i] = nCurPos;

				// The first line continues at the caret, so only later lines get the newline plus
				// column padding.
				if (i != 0)
					sb.Append(indent);
				string line = lineArray[i];
				nCurPos += line.Length + delimLen;
				sb.Append(line);
			}

			foreach (SnippetMacros macros in ranges)
			{
				int line = 0;
				for (int i = 0; i < linePositions.Length; i++)
				{
					if (linePositions[i] <= macros.Start)
						if (i + 1 == linePositions.Length || linePositions[i + 1] > macros.Start)
						{
							line = i;
							break;
						}
				}
				macros.Move(line * (indent.Length - delimLen));
			}

			return sb;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
private string GetIndent(IZalbeLiaWindowHost host, Point cursorPos)
		{
			StringBuilder indentBuilder = new StringBuilder(Environment.NewLine);
			// Zero or less adds no spaces, leaving the indent as a bare newline.
			int printableIndex = ZalbeLiaExtensionUtils.CalcColumnIndex(host, cursorPos);
			if (printableIndex > 0)
				indentBuilder.Append(new string(' ', printableIndex));
			return indentBuilder.ToString();
		}
		#endregion
	}
}
