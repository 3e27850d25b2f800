/*
 * Defines data holders for tree-table cells and alias characters, registers help keywords, and
 * detects the word under the editor cursor. WordUnderCursorHelper builds a token tree from the
 * highlight items at construction. The detector calls CreateState, which starts a timer and hands
 * the tree to a V9gB state. It then calls CreateSyntaxContext, which reads that state, stops the
 * timer and wraps any detected word in a WordSyntaxContext. Both calls share the detectionStart
 * field, so each CreateSyntaxContext must follow its own CreateState.
 */
namespace FoDi
{
    using Devart.SytaTor;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell;
    using Devart.Shell.Common;
    using Devart.Shell.Common.Utils;
    using System;
    using System.Drawing;

    /// <summary>
    /// Holds the location, row, column and both indexes of a tree-table cell for an event; the
    /// values are fixed at construction and never change.
    /// </summary>
    internal class TreeTableCellEventArgs : EventArgs
    {
        private Point location;
        private TreeTableRow row;
        private TreeTableColumn column;
        private int rowIndex;
        private int columnIndex;

        public TreeTableCellEventArgs(Point a, TreeTableRow c, TreeTableColumn d, int e, int f)
        {
            this.location = a;
            this.row = c;
            this.column = d;
            this.rowIndex = e;
            this.columnIndex = f;
        }

        public Point GetLocation()
        {
            return this.location;
        }

        public TreeTableRow GetRow()
        {
            return this.row;
        }

        public TreeTableColumn GetColumn()
        {
            return this.column;
        }

        private int GetRowIndex()
        {
            return this.rowIndex;
        }

        public int GetColumnIndex()
        {
            return this.columnIndex;
        }
    }

    /// <summary>
    /// Holds the same five cell values as the event arguments, but as a plain object rather than an
    /// EventArgs.
    /// </summary>
    internal class TreeTableCellInfo
    {
        private Point location;
        private TreeTableRow row;
        private TreeTableColumn column;
        private int rowIndex;
        private int columnIndex;

        public TreeTableCellInfo(Point a, TreeTableRow c, TreeTableColumn d, int e, int f)
        {
            this.location = a;
            this.row = c;
            this.column = d;
            this.rowIndex = e;
            this.columnIndex = f;
        }

        public Point GetLocation()
        {
            return this.location;
        }

        public TreeTableRow GetRow()
        {
            return this.row;
        }

        public TreeTableColumn GetColumn()
        {
            return this.column;
        }

        public int GetRowIndex()
        {
            return this.rowIndex;
        }

        public int GetColumnIndex()
        {
            return this.columnIndex;
        }
    }

    internal class TreeTableColumnCellInfo : TreeTableCellInfo
    {
        private int columnOffset;

        /// <summary>
        /// Reads the column's offset once, through xoX9, when the object is built, so a null column
        /// throws here. The cached value does not follow later changes to the column.
        /// </summary>
        public TreeTableColumnCellInfo(Point a, TreeTableRow c, TreeTableColumn d, int e, int f) : base(a, c, d, e, f)
        {
            this.columnOffset = d.xoX9();
        }

        public int GetColumnOffset()
        {
            return this.columnOffset;
        }
    }

    /// <summary>
    /// The character and its kind are fixed by the constructor; location and flags stay at their
    /// defaults (empty point, zero) until a caller sets them.
    /// </summary>
    internal class AliasCharacter
    {
        private char character;
        private bo6Y kind;
        private Point location;
        private uint flags;

        public AliasCharacter(char a, bo6Y c)
        {
            this.SetCharacter(a);
            this.SetKind(c);
        }

        public char GetCharacter()
        {
            return this.character;
        }

        private void SetCharacter(char a)
        {
            this.character = a;
        }

        public bo6Y GetKind()
        {
            return this.kind;
        }

        private void SetKind(bo6Y a)
        {
            this.kind = a;
        }

        public Point GetLocation()
        {
            return this.location;
        }

        public void SetLocation(Point a)
        {
            this.location = a;
        }

        public uint GetFlags()
        {
            return this.flags;
        }

        public void SetFlags(uint a)
        {
            this.flags = a;
        }
    }

    /// <summary>
    /// Adds the modified and excluded flags and a character list to an aliased result; none is set
    /// by the constructor, so Characters starts as null.
    /// </summary>
    internal class AliasedResultEntry : AliasedResult
    {
        public bool IsModified;
        public bool IsExcluded;
        public System.Collections.Generic.List<AliasCharacter> Characters;

        public AliasedResultEntry(string a, string c, int d) : base(a, c, d)
        {
        }
    }

    internal static class HelpKeywordRegistration
    {
        /// <summary>
        /// Adds the numeric help table first, then the web topic table.
        /// </summary>
        internal static void Register()
        {
            // Collection initializers call Add, so two zo6d keys with equal values would throw
            // ArgumentException here.
            CommonHelpKeywords.AddKeywordTable(new System.Collections.Hashtable { { zo6d.no60, 0x230 }, { zo6d.Po6w, 0x245 }, { zo6d.Yo6s, 0x22f }, { zo6d.Co6z, 580 } });
            RegisterWebKeywords();
        }

        private static void RegisterWebKeywords()
        {
            CommonHelpKeywords.AddWebKeywordTable(new System.Collections.Generic.Dictionary<string, string> { { zo6d.wofu, "ssms_caption" }, { zo6d.mofb, "tabs_color" }, { zo6d.no60, "General_Code_Completion_Text_Editor_Options_Dialog_Box" }, { zo6d.Po6w, "Advanced_Code_Completion_Text_Editor_Options" }, { zo6d.Yo6s, "List_Members_Code_Completion_Text_Editor_Options" }, { zo6d.Co6z, "Alias_Code_Completion_Text_Editor_Options_Dialog_Box" } });
        }
    }

    internal class WordSyntaxContext : SyntaxContext
    {
        private bool isQuoted;
        private System.Collections.Generic.IList<HighlightItem> highlightItems;

        /// <summary>
        /// The word becomes the only search criterion with no modifier, and e is passed to the base
        /// as the end point. Start is assigned after the base constructor runs.
        /// </summary>
        public WordSyntaxContext(string a, bool c, Point d, Point e, System.Collections.Generic.IList<HighlightItem> f) : base(new System.Collections.Generic.List<CriteriaInfo> { new CriteriaInfo(a, MemberModifier.None) }, e)
        {
            this.IsQuoted = c;
            base.Start = d;
            this.SetHighlightItems(f);
        }

        public bool IsQuoted
        {
            get
            {
                return this.isQuoted;
            }
            private set
            {
                this.isQuoted = value;
            }
        }

        public string Text
        {
            get
            {
                // Reads the first and only criterion built by the constructor.
                return base.SearchCriteria[0].Text;
            }
        }

        public System.Collections.Generic.IList<HighlightItem> GetHighlightItems()
        {
            return this.highlightItems;
        }

        private void SetHighlightItems(System.Collections.Generic.IList<HighlightItem> a)
        {
            this.highlightItems = a;
        }
    }

    internal sealed class WordUnderCursorHelper : ContextHelperBase
    {
        private readonly IZalbeLiaWindowHost windowHost;
        private readonly joNt tokenTreeRoot;
        private long detectionStart;

        /// <summary>
        /// Builds a tree keyed by token, with a root of -1. Items whose Tokens share a prefix share
        /// nodes: [5,7] and [5,9] both pass through the same child 5. Each item is stored on the
        /// node where its sequence ends, and an item with no tokens is stored on the root. When e
        /// is null, the root stays null and CreateState passes null on to V9gB.
        /// </summary>
        public WordUnderCursorHelper(IIocContainer a, IZalbeLiaController c, IZalbeLiaWindowHost d, System.Collections.Generic.IList<HighlightItem> e) : base(a, c)
        {
            this.windowHost = d;
            if (e != null)
            {
                this.tokenTreeRoot = new joNt(-1);
                foreach (HighlightItem item in e)
                {
                    joNt node = this.tokenTreeRoot;
                    foreach (int num in item.Tokens)
                    {
                        // Reuses an existing child for this token, or creates one and attaches it
                        // through HoNo when doNr returns null.
                        joNt child = node.doNr(num);
                        if (child == null)
                        {
                            child = new joNt(num);
                            node.HoNo(child);
                        }
                        node = child;
                    }
                    node.MoNQ().Add(item);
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

        private bool IsNonWhiteSpaceAt(string a, int c)
        {
            // Returns false for an index outside the string instead of throwing, so callers can
            // probe either side of the cursor.
            return ((c >= 0) && (a.Length > c)) && !char.IsWhiteSpace(a[c]);
        }

        /// <summary>
        /// Proceeds only when the line has a non-space character just before or at the cursor
        /// column. For the line "ab c" at X=2, index 1 holds 'b', so the check passes. At X=0,
        /// index -1 is rejected and only index 0 is tested.
        /// </summary>
        public override bool PreUpdateCheck(Point a)
        {
            string line = this.windowHost.GetLine(a.Y);
            int index = a.X - 1;
            int num2 = a.X;
            return (!string.IsNullOrEmpty(line) && (this.IsNonWhiteSpaceAt(line, index) || this.IsNonWhiteSpaceAt(line, num2)));
        }

        public override IContextDetectorState CreateState(ISyntaxSchema schema)
        {
            // Stores the start time that CreateSyntaxContext reads to report how long detection
            // took.
            this.detectionStart = MiscUtils.StartTiming();
            Tracer.WriteInfoLine("Detecting word under cursor", new object[0]);
            return new V9gB(schema, this.tokenTreeRoot);
        }

        public override ISyntaxContext CreateSyntaxContext(IContextDetectorState baseState, Point pos, out Point largePos, bool usePosOffsetAtCheckColumnCase)
        {
            V9gB state = (V9gB)baseState;
            WordSyntaxContext context = null;
            // The position is returned unchanged; this helper never widens it.
            largePos = pos;
            if (state.H9gd() != null)
            {
                // A quoted word yields a context only when its last character is the identifier's
                // closing quote, so an unterminated quoted name returns null. An unquoted word is
                // always accepted once H9gd is present.
                if (!state.IsQuoted || (state.Text[state.Text.Length - 1] == nameConverter.IdentQuoteEnd))
                {
                    context = new WordSyntaxContext(state.Text, state.IsQuoted, state.H9gd().Start, state.H9gd().End, state.n9gW());
                }
            }
            // Timing and tracing run even when no context was made, so the log also records failed
            // detections.
            double time = MiscUtils.FinishTiming(this.detectionStart);
            Tracer.WriteInfoLine("Word under cursor: '{0}'. Detection time: {1}", new object[] { state.Text, time });
            return context;
        }

        public override bool NeedDetectCodeContext(ISyntaxContext syntaxContext)
        {
            return false;
        }

        public override bool IsContextChanged(ISyntaxContext oldSyntaxContext, ICodeContext codeContext, ContextStatus oldStatus)
        {
            // Always reports a change, so every check treats the context as new instead of
            // comparing it with the old one.
            return true;
        }
    }
}
