/*
 * Expands a code snippet into the text to insert at a caret position. Generate collects every
 * macro occurrence and sorts them by position. It then lets AlignCode re-indent continuation lines
 * to the insertion column, shifting each occurrence to match. Finally it splices in macro values
 * in order, carrying the running length change forward to later occurrences. Subclasses supply the
 * predefined macros, their values and the caret test, and the protected helpers read connection
 * data for them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia {
	public abstract class SnippetGenerator {
		protected IIocContainer Container { get; private set; }

		public abstract List<SnippetSubstitution> PredefinedMacroses { get; }

		public SnippetGenerator(IIocContainer container) {
			this.Container = container;
		}

		/// <summary>
		/// Compares ids case-insensitively with the invariant culture and returns the first match,
		/// or null. PredefinedMacroses is read anew on every call.
		/// </summary>
		public SnippetSubstitution GetSubstitutionById(string id) {
			foreach(SnippetSubstitution substitution in PredefinedMacroses) {
				if(substitution.Id.Equals(id, StringComparison.InvariantCultureIgnoreCase))
					return substitution;
			}
			return null;
		}

		public SnippetGenerateResult Generate(CodeSnippet snippet, Point position, IZalbeLiaWindowHost host,
			IZalbeLiaEnvironmentDescriptor environment) {
			// Absolute document offset of the insertion point. Every position in the result is
			// shifted by it.
			int offset = host.LineColumnToOffset(position);
			int cursorPos = -1;

			List<SnippetMacros> macroses = GetFlatMacrosList(snippet);
			// Ascending order lets one running total carry each replacement's length change
			// forward. AlignCode's shifts never decrease with position, so the order survives it.
			macroses.Sort((SnippetMacros range1, SnippetMacros range2) => { return range1.Start - range2.Start; });

			StringBuilder sb = AlignCode(snippet, position, macroses, host);

			Dictionary<string, string> values = new Dictionary<string, string>();

			// Sum of (new length minus old length) over processed occurrences. For example, a
			// 5-character macro replaced by 3 characters makes it -2, so an occurrence at 20 is
			// handled at 18.
			int totalOffset = 0;

			for(int i = 0; i < macroses.Count; i++) {
				SnippetMacros range = macroses[i];

				range.Move(totalOffset);
				// The macro text is removed for every kind of occurrence, so caret, unused and
				// unresolved macros leave nothing behind.
				sb.Remove(range.Start, range.Length);

				SnippetLiteral literal = null;
				int lengthChange = 0;

				// Relative to the built text; the insertion offset is added at the end.
				if(IsCaretMacros(range)) {
					cursorPos = range.Start;
					macroses.RemoveAt(i--);
				} else if(IsUnusedMacros(range)) {
					macroses.RemoveAt(i--);
				} else {
					bool dependent = false;
					string value;

					// A repeated id reuses the first value, so each predefined value is computed
					// once per call.
					if(values.TryGetValue(range.Id, out value)) {
						dependent = GetSubstitutionById(range.Id) != null;
					} else {
						if(GetSubstitutionById(range.Id) != null) {
							dependent = true;
							values[range.Id] = value = GetPredefinedMacroValue(range, environment);
						} else if((literal = snippet.GetSubstitution(range.Id) as SnippetLiteral) != null) {
							values[range.Id] = value = literal.DefaultValue;
						}
					}

					// An id that is neither predefined nor a snippet literal leaves value null,
					// and its occurrence stays with length zero.
					if(value != null) {
						sb.Insert(range.Start, value);
						lengthChange = value.Length;
						// Predefined values are dropped from the result, while literal occurrences
						// remain in it with their final positions.
						if(dependent) {
							macroses.RemoveAt(i--);
						}
					}
				}

				// Needs the old length, so it must run before the next line overwrites it.
				totalOffset += lengthChange - range.Length;
				range.Length = lengthChange;

				// Runs after totalOffset is updated, so the running total stays in text-relative
				// terms while the range becomes a document offset.
				range.Move(offset);
			}

			// Without a caret macro the cursor goes to the end of the inserted text.
			cursorPos = (cursorPos == -1 ? sb.Length : cursorPos) + offset;

			return new SnippetGenerateResult(sb.ToString(), cursorPos, macroses);
		}

		protected abstract string GetPredefinedMacroValue(SnippetMacros macros, IZalbeLiaEnvironmentDescriptor environment);
		protected abstract bool IsCaretMacros(SnippetMacros macros);
		protected virtual bool IsUnusedMacros(SnippetMacros macros) { return false; }

		protected IDataConnectionSupport GetConnectionSupport(IZalbeLiaEnvironmentDescriptor environment) {
			IConnectable connectable = environment as IConnectable;
			if(connectable == null) {
				return null;
			}
			return connectable.ConnectionSupport;
		}

		/// <summary>
		/// Returns an empty string when there is no connection or the server does not support the
		/// property.
		/// </summary>
		protected string GetConnectionProperty(IZalbeLiaEnvironmentDescriptor environment, string propertyName) {
			IDataConnectionSupport connection = GetConnectionSupport(environment);
			if(connection == null || !connection.ServerInformation.IsPropertySupported(propertyName)) {
				return String.Empty;
			}
			return (string)connection.ServerInformation.GetProperty(propertyName);
		}

		/// <summary>
		/// Prefers the default database owner at Point.Empty and falls back to the connection's
		/// database. The name is then passed through the container's converter with
		/// DefaultDatabaseOnly.
		/// </summary>
		protected string GetDatabase(IZalbeLiaEnvironmentDescriptor environment) {
			string database = environment.GetDefaultOwners(Point.Empty)[DeclarationType.Database];
			if(String.IsNullOrEmpty(database)) {
				IDataConnectionSupport connection = GetConnectionSupport(environment);
				if(connection != null) {
					database = connection.Database;
				}
			}
			return Container.Resolve<ISchemaObjectNameConverter>().Validate(database, ValidateOptions.DefaultDatabaseOnly);
		}

		/// <summary>
		/// One entry per occurrence of each substitution, positioned in the unindented snippet
		/// code.
		/// </summary>
		private List<SnippetMacros> GetFlatMacrosList(CodeSnippet snippet) {
			List<SnippetMacros> macroses = new List<SnippetMacros>();

			foreach(SnippetSubstitution substitution in snippet.Substitutions) {
				foreach(SubstitutionMatch match in substitution.Positions) {
					macroses.Add(new SnippetMacros(substitution.Id, match.Position, match.Length));
				}
			}

			return macroses;
		}

		/// <summary>
		/// Rejoins lines with a line break plus spaces up to the insertion column. Each occurrence
		/// moves by its line index times those spaces; at column 4, an occurrence on line index 2
		/// moves right by 8.
		/// </summary>
		private StringBuilder AlignCode(CodeSnippet snippet, Point position, List<SnippetMacros> ranges, IZalbeLiaWindowHost host) {
			StringBuilder sb = new StringBuilder();
			string[] lines = snippet.Code.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

			string itemIndent = GetItemIndent(host, position);
			int[] lineInsertPositions = new int[lines.Length];
			int linebreakLength = Environment.NewLine.Length;
			int startPos = 0;

			for(int i = 0; i < lines.Length; i++) {
				lineInsertPositions[i] = startPos;
				if(i != 0) {
					sb.Append(itemIndent);
				}
				string line = lines[i];
				startPos += line.Length + linebreakLength;
				sb.Append(line);
			}

			foreach(SnippetMacros range in ranges) {
				int lineIndex = 0;

				// Picks the last line starting at or before the occurrence, using original
				// line-break lengths so it matches unindented positions.
				for(int i = 0; i < lineInsertPositions.Length; i++) {
					if(lineInsertPositions[i] <= range.Start) {
						if(i + 1 == lineInsertPositions.Length || lineInsertPositions[i + 1] > range.Start) {
							lineIndex = i;
							break;
						}
					}
				}

				range.Move(lineIndex * (itemIndent.Length - linebreakLength));
			}

			return sb;
		}

		/// <summary>
		/// Returns a line break followed by one space per visual column, with tabs expanded. At
		/// column zero it is the bare line break.
		/// </summary>
		private string GetItemIndent(IZalbeLiaWindowHost host, Point contextStartPos) {
			StringBuilder sb = new StringBuilder(Environment.NewLine);
			int itemColumnIndex = ZalbeLiaExtensionUtils.CalcColumnIndex(host, contextStartPos);
			if(itemColumnIndex > 0) {
				sb.Append(new string(' ', itemColumnIndex));
			}
			return sb.ToString();
		}
	}
}
