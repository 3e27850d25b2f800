/*
 * Finds the word under the caret and turns it into a HighlightContext. The constructor folds the
 * highlight items into a token tree. CreateState passes that tree to the detector state and starts
 * a timer, and CreateSyntaxContext checks the detected token, stops the timer and logs the result.
 * This helper never requests code-context detection and treats every new context as changed.
 */
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
    using System;
    using System.Drawing;
    using System.Collections.Generic;

    using Devart.SytaTor;
    using Devart.Shell.Common;
    using Devart.Shell.Common.Utils;

    internal class HighlightContextHelper : ContextHelperBase
    {
        private IZalbeLiaWindowHost host;
        /// <summary>
        /// CreateState sets this timing start and CreateSyntaxContext reads it, so the two must run
        /// in that order.
        /// </summary>
        private long start;
        private HighlightItemNode rootNode;

        public HighlightContextHelper(IZalbeLiaController controller, ISchemaObjectNameConverter converter, IZalbeLiaWindowHost host, IList<HighlightItem> itemList)
            : base(controller, converter)
        {
            this.host = host;
            // With a null list the tree stays null, and the detector state receives no root node.
            if (itemList != null)
            {
                this.rootNode = new HighlightItemNode(-1);
                foreach (var item in itemList)
                {
                    var node = this.rootNode;
                    // Follows or extends one branch per token, sharing common prefixes. Items with
                    // tokens A,B and A,C share node A, and each item is stored on the node of its
                    // last token.
                    foreach (var token in item.Tokens)
                    {
                        var child = node.FindNode(token);
                        if (child == null)
                        {
                            child = new HighlightItemNode(token);
                            node.AddNode(child);
                        }

                        node = child;
                    }

                    node.Items.Add(item);
                }
            }
        }

        public override bool IncludeStatementBorders
        {
            get
            {
                return true;
            }
        }

        private bool NotBlank(string line, int index)
        {
            // Returns false for a negative or past-the-end index, so callers can probe either side
            // of the caret without range checks.
            return index >= 0 && line.Length > index && !char.IsWhiteSpace(line, index);
        }

        public override bool PreUpdateCheck(Point position)
        {
            var line = this.host.GetLine(position.Y);

            // Example: for the line "ab  cd" with X 3, indexes 2 and 3 are both spaces, so no
            // update happens. With X 2, 'b' is found at index 1.
            int beforePos = position.X - 1;
            int afterPos = position.X;

            return !String.IsNullOrEmpty(line) && (this.NotBlank(line, beforePos) || this.NotBlank(line, afterPos));
        }

        public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
        {
            this.start = MiscUtils.StartTiming();
            Tracer.WriteInfoLine("Detecting word under cursor");

            return new HighlightContextDetectorState(syntaxSchema, this.rootNode);
        }

        public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint,
            IDbLanguageService languageService, out Point cutOffset, bool cutToOffset)
        {
            cutOffset = relativePoint;

            var hls = (HighlightContextDetectorState)state;
            HighlightContext context = null;

            if (hls.Token != null)
            {
                // A quoted word counts only once its last character is the closing identifier
                // quote. Otherwise, or with no token, the method returns null.
                if (!hls.IsQuoted || hls.Text[hls.Text.Length - 1] == this.nameConverter.IdentQuoteEnd)
                {
                    context = new HighlightContext(hls.Text, hls.IsQuoted, hls.Token.Start, hls.Token.End, hls.GetItemList());
                }
            }

            var seconds = MiscUtils.FinishTiming(this.start);
            Tracer.WriteInfoLine("Word under cursor: '{0}'. Detection time: {1}", hls.Text, seconds);

            return context;
        }

        public override bool NeedDetectCodeContext(ISyntaxContext newSyntax)
        {
            return false;
        }

        public override bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
        {
            return true;
        }
    }
}
