/*
 * Finds "keyword:" prefixes at the start of lines and reports them as spans for a Visual Studio
 * text buffer. For each line touched by the requested span, it skips leading tabs and tests the
 * text against the six KeyWords entries, in order. The first entry that is followed directly by a
 * colon produces one span of a fixed length, classified as a standard string literal. The
 * constructor supplies the buffer and the classification service. ClassificationChanged never
 * fires, so spans only change when the editor asks again.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Language.StandardClassification;

namespace KeyValueClassification
{
    internal sealed class KeyValueClassifier : Microsoft.VisualStudio.Text.Classification.IClassifier
    {
        /// <summary>
        /// Order matters: GetClassificationSpans tests these by index and pairs each index with its
        /// own span length.
        /// </summary>
        static string[] KeyWords = new string[] {
            StringTable.StringResources.NgAuVJw4r2(7624),
            StringTable.StringResources.NgAuVJw4r2(7642),
            StringTable.StringResources.NgAuVJw4r2(7654),
            StringTable.StringResources.NgAuVJw4r2(7670),
            StringTable.StringResources.NgAuVJw4r2(7682),
            StringTable.StringResources.NgAuVJw4r2(7708)
        };

        IStandardClassificationService _standardClassificationService;

        ITextBuffer _textBuffer;

        internal KeyValueClassifier(ITextBuffer baseDocumentBuffer,
            IStandardClassificationService standardClassificationService)
        {

            _textBuffer = baseDocumentBuffer;

            _standardClassificationService = standardClassificationService;

        }

        /// <summary>
        /// Builds a new list on every call; an empty span gives an empty list, and each line adds
        /// at most one span.
        /// </summary>
        public IList<ClassificationSpan> GetClassificationSpans(SnapshotSpan span)
        {

            var result = new List<ClassificationSpan>();
            if (span.Length > 0)
            {
                int firstLine = span.Snapshot.GetLineNumberFromPosition(span.Start.Position);
                // End is exclusive, so End - 1 finds the line of the last character; a span from
                // 10 to End 20 uses position 19, and a span ending right at a line break does not
                // pull in the next line.
                int lastLine = span.Snapshot.GetLineNumberFromPosition(span.End.Position - 1);

                
                for (int i = firstLine; i <= lastLine; ++i)
                {
                    var curLine = span.Snapshot.GetLineFromLineNumber(i);

                    if (curLine.Length > 0)
                    {
                        var text = curLine.GetText();
                        int index = 0;
                        // Only tab characters count as indentation, so a line indented with spaces
                        // never matches.
                        while (index < text.Length && text[index] == '\t')
                            index++;

                        // A line made only of tabs is skipped.
                        if (index < text.Length)
                        {
                            var lastIndex = -1;
                            var type = _standardClassificationService.StringLiteral;
                            // The first keyword that matches wins, so a later entry is only tried
                            // when all earlier ones fail.
                            if (IsKeyWord(text, index, KeyWords[0]))
                            {
                                // Span lengths are these literals, not KeyWords[i].Length, so
                                // changing a KeyWords entry needs a matching change here.
                                lastIndex = 7;
                            }
                            else if (IsKeyWord(text, index, KeyWords[1]))
                            {
                                lastIndex = 4;
                            }
                            else if (IsKeyWord(text, index, KeyWords[2]))
                            {
                                lastIndex = 6;
                            }
                            else if (IsKeyWord(text, index, KeyWords[3]))
                            {
                                lastIndex = 4;
                            }
                            else if (IsKeyWord(text, index, KeyWords[4]))
                            {
                                lastIndex = 11;
                            }
                            else if (IsKeyWord(text, index, KeyWords[5]))
                            {
                                lastIndex = 15;
                            }

                            if (lastIndex != -1)
                            {
                                // The span starts after the tabs: with two tabs on a line starting
                                // at 100 and length 7, it covers positions 102 to 108.
                                result.Add(new ClassificationSpan(
                                        new SnapshotSpan(span.Snapshot, curLine.Start.Position + index, lastIndex), type));
                            }
                        }
                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// Returns true only when keyword appears at index and a colon follows with no gap; it
        /// fails when index + keyword.Length reaches s.Length, because the colon needs at least one
        /// more character.
        /// </summary>
        private static bool IsKeyWord(string s, int index, string keyword)
        {
            if ((index + keyword.Length) >= s.Length)
            {
                return false;
            }

            for (int i = 0; i < keyword.Length; i++)
            {
                if (s[i + index] != keyword[i])
                {
                    return false;
                }
            }
            
            if (index < s.Length - 1 && s[index + keyword.Length] == ':')
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both accessors discard the handler, so subscribers are never called.
        /// </summary>
        public event EventHandler<ClassificationChangedEventArgs> ClassificationChanged
        {
            add { }
            remove { }
        }
    }
}
