/*
 * Extends TextRenderer to split text into lines and hand each line with its character attributes
 * to OnRenderLine, which subclasses override. When an ISyntaxList with syntax enabled is set, the
 * renderer installs its own SyntaxHighlighter as the base class's Syntax(). ApplyHighlighting then
 * passes text and attributes to that highlighter; with any other Syntax(), or none, it returns
 * zero-filled attributes of the text's length.
 */
namespace VelneNo.Editor {
    using Common;
    using Syntax;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    internal class SyntaxTextRenderer : TextRenderer {
        private SyntaxHighlighter highlighter;
        private ISyntaxList syntaxList;

        public SyntaxTextRenderer(GraphicsContext metrics, Control control)
            : base(metrics, control) {
            this.highlighter = new SyntaxHighlighter();
        }

        protected bool IsBreakChar(string text, int index) {
            char character = text[index];
            // A character breaks when it is a control character or a space (code at most ' '), or
            // when it appears in EditorConstants.bq.
            return ((character <= ' ') || (EditorConstants.bq.IndexOf(character) >= 0));
        }

        protected void RenderLines(string text, int initOffset, bool isWrapping) {
            // Tabs are expanded to EditorConstants.cv spaces before highlighting, so attribute
            // positions match the expanded text.
            text = text.Replace("\t", new string(' ', EditorConstants.cv));
            short[] attrs = null;
            // When wrapping with the highlighter installed, the whole text is highlighted once and
            // then split. Otherwise each line from LineSplitter.a gets its own attribute array.
            if (isWrapping && this.ApplyHighlighting(initOffset, FontStyle.Regular, ref text, ref attrs)) {
                this.RenderLinesWithStyles(text, attrs);
            } else {
                int lineIndex = 0;
                foreach (string line in LineSplitter.a(text)) {
                    attrs = new short[line.Length];
                    if (isWrapping && (this.Syntax() != null)) {
                        // With another Syntax() installed, its bi method runs per line, and the
                        // returned offset is carried into the next line.
                        initOffset = this.Syntax().bi(initOffset, lineIndex, line, ref attrs);
                    }
                    lineIndex++;
                    this.OnRenderLine(line, attrs);
                }
            }
        }

        protected void RenderLinesWithStyles(string text, short[] attrs) {
            int start = 0;
            for (int i = 0; i < text.Length; i++) {
                if ((text[i] == '\r') || (text[i] == '\n')) {
                    this.RenderSegment(text, attrs, start, i - start);
                    // A CR followed by LF counts as one break; a lone CR or a lone LF also breaks.
                    // Example: "a\r\nb" yields "a" and "b".
                    if (((text[i] == '\r') && (i < (text.Length - 1))) && (text[i + 1] == '\n')) {
                        i++;
                    }
                    start = i + 1;
                }
            }
            // The last segment is always emitted, so text ending in a newline produces a trailing
            // empty line.
            this.RenderSegment(text, attrs, start, text.Length - start);
        }

        protected void RenderSegment(string text, short[] attrs, int start, int length) {
            short[] segmentAttrs = new short[length];
            // attrs must cover start + length, otherwise Array.Copy throws.
            Array.Copy(attrs, start, segmentAttrs, 0, length);
            this.OnRenderLine(text.Substring(start, length), segmentAttrs);
        }

        protected virtual void OnRenderLine(string text, short[] attrs) {
        }

        protected internal bool ApplyHighlighting(int offset, FontStyle fontStyle, ref string text, ref short[] attrs) {
            if (this.Syntax() is SyntaxHighlighter) {
                ((SyntaxHighlighter) this.Syntax()).a(offset, fontStyle, ref text, ref attrs);
            } else {
                attrs = new short[text.Length];
            }
            // Returns true only when the highlighter handled the text, which tells RenderLines to
            // use the single-pass path.
            return (this.Syntax() is SyntaxHighlighter);
        }

        public ISyntaxList GetSyntax() {
            return this.syntaxList;
        }

        public void SetSyntax(ISyntaxList value) {
            if (this.syntaxList != value) {
                this.syntaxList = value;
                if ((this.syntaxList != null) && this.syntaxList.GetIsSyntaxEnabled()) {
                    // The highlighter is installed only if no other Syntax() is present, and it is
                    // removed only when the current Syntax() is this renderer's own highlighter.
                    if (this.Syntax() == null) {
                        this.Syntax(this.highlighter);
                    }
                } else if (this.Syntax() == this.highlighter) {
                    this.Syntax(null);
                }
            }
        }
    }
}
