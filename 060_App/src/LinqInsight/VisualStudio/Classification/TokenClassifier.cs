/*
 * Colours a requested span by running the shared tokenizer over just that span's text, producing
 * one classification span for each token, whitespace included. Identifiers found in a
 * HashSet<String> stored in the buffer's property bag are marked as symbol definitions. Every
 * other token gets the standard classification for its kind.
 */
namespace LinqInsight.VisualStudio.Classification {
	using Microsoft.VisualStudio.Language.StandardClassification;
	using Microsoft.VisualStudio.Text;
	using Microsoft.VisualStudio.Text.Classification;
	using System;
	using System.Collections.Generic;
	using Devart.LinqInsight;

	internal sealed class TokenClassifier: IClassifier {
		private IClassificationTypeRegistryService classificationRegistry;
		private IStandardClassificationService standardClassifications;
		private ITokenizer tokenizer;
		private ITextBuffer textBuffer;

		internal TokenClassifier(
			ITextBuffer buffer, 
			ITokenizer tokenizerInstance,
			IClassificationTypeRegistryService registry, 
			IStandardClassificationService standardClassificationService) {

			textBuffer = buffer;
			tokenizer = tokenizerInstance;
			standardClassifications = standardClassificationService;
			classificationRegistry = registry;
		}

		/// <summary>
		/// Both accessors do nothing, so this classifier raises no change notification; spans are
		/// recomputed only when the editor asks for them again.
		/// </summary>
		public event EventHandler<ClassificationChangedEventArgs> ClassificationChanged { add { } remove { } }
 
		public IList<ClassificationSpan> GetClassificationSpans(SnapshotSpan span) {
			var spans = new List<ClassificationSpan>();
			HashSet<String> symbolNames;
			textBuffer.Properties.TryGetProperty<HashSet<String>>(typeof(HashSet<String>), out symbolNames);
			// Only this span's text is tokenized, so each token is judged without the text before
			// the span, such as a comment opened on an earlier line.
			tokenizer.Reset(span.GetText());
			while (tokenizer.Advance()) {
				IClassificationType classificationType;
				if ((tokenizer.CurrentToken == Token.Identifier) && (symbolNames != null) && symbolNames.Contains(tokenizer.GetCurrentValue())) {
					classificationType = standardClassifications.SymbolDefinition;
				}
				else {
					classificationType = GetClassificationType(tokenizer.CurrentToken);
				}

				// Tokenizer positions are relative to the span text. A span starting at 100 with a
				// token from 4 to 9 yields snapshot position 104 and length 5.
				Int32 start = span.Start.Position + tokenizer.StartPos;
				Int32 length = tokenizer.EndPos - tokenizer.StartPos;
				spans.Add(new ClassificationSpan(new SnapshotSpan(span.Snapshot, start, length), classificationType));
			}

			return spans;
		}
 
		private IClassificationType GetClassificationType(Token token) {
			switch (token) {
				case Token.Keyword:
					return standardClassifications.Keyword;
				case Token.StringLiteral:
					return standardClassifications.StringLiteral;
				case Token.VerbatimStringLiteral:
					return standardClassifications.StringLiteral;
				case Token.NumberLiteral:
					return standardClassifications.NumberLiteral;
				case Token.Identifier:
					return standardClassifications.Identifier;
				case Token.SingleLineComment:
				case Token.MultiLineComment:
					return standardClassifications.Comment;
				case Token.WhiteSpace:
					return standardClassifications.WhiteSpace;
				case Token.Other:
					return standardClassifications.Other;
				default:
					return standardClassifications.Other;
			}
		}
	}
}
