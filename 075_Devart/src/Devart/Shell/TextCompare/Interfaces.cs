/*
 * Declares the contracts shared by the text comparison views: a renderer that draws diff blocks,
 * moved blocks, merge buttons and selection lines, and a render event for hosts. It also declares
 * lexical parsers and a tokenizer wrapper that split text into typed lexems, and a comparison
 * engine whose options control what counts as a difference. The enums name lexem kinds, sync and
 * merge-button states, compared units and collapse behavior.
 */
namespace Devart.Shell.TextCompare {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    
    
    /// <summary>
    /// Vertical ranges are given as y1 to y2; DrawBlock receives the block's comparison state and
    /// flags for conflict, active, merged and modified-block display.
    /// </summary>
    public interface IDiffEditorRenderer {
        void DrawBlock(int y1, int y2, Devart.Shell.ComparisonState state, bool isConflicted, bool isActiveBlock, bool isMergedBlock, bool isShowModifiedBlocks);
        void DrawMovedBlock(int y1, int y2);
        void DrawButton(Devart.Shell.TextCompare.SyncMode syncMode, Devart.Shell.TextCompare.MergeButtonState buttonState, bool isSource, int x, int y);
        void DrawSelectionLine(int x, int y1, int y2);
    }
    
    public interface IDiffRendererSupport {
        
        event Devart.Shell.TextCompare.RenderEventHandler Render;
    }

    public delegate void RenderEventHandler(object sender, RenderEventArgs e);

    /// <summary>
    /// Stored as a byte; Ignore (8) is the last of nine kinds.
    /// </summary>
    public enum LexemType : byte {
        Keyword = 0,
        Number = 1,
        Identifier = 2,
        String = 3,
        Chars = 4,
        Comment = 5,
        Directive = 6,
        Region = 7,
        Ignore = 8,
    }
    
    /// <summary>
    /// Replace through InsertAfter are plain numbers 0 to 3, not separate bits; Selection (16) is
    /// the only value with its own bit, so it can be ORed onto one of them.
    /// </summary>
    [System.Flags()]
    public enum SyncMode {
        Replace = 0,
        Remove = 1,
        InsertBefore = 2,
        InsertAfter = 3,
        Selection = 16,
    }
    
    public interface IDiffTagsSupport {
        void SetDiffTags(System.Collections.Generic.ICollection<Devart.Shell.TextSpan> spans);
    }
    
    public interface IEncodingProvider {
        
        /// <summary>
        /// Returns both the encoding and the end-of-line string through out parameters.
        /// </summary>
        void GetEncodingInfo(out System.Text.Encoding encoding, out string eol);
    }
    
    public enum MergeButtonState {
        Disabled = 0,
        Normal = 1,
        Pressed = 2,
    }
    
    public enum UnitIndex {
        None = 0,
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
    }

    public enum SmartCollapseBehavior {
        Auto = 0,
        Expand = 1,
        Collapse = 2,
    }

    public interface IComparableHost : System.IDisposable {
        
        Devart.Shell.TextCompare.ITextEditorEx GetEditor();
        
        void SetParent(System.IServiceProvider svcProvider, System.Windows.Forms.Control parentControl);
        
        event Devart.Shell.TextCompare.RenderEventHandler Render;
    }
    
    public interface ILexicalParserOptions {
        bool IgnoreCase { get; set; }
    }
    
    public interface ILexicalParser {
        ILexicalParserOptions Options { get; }
        System.Collections.Generic.List<Devart.Shell.TextCompare.LexemsString> Parse(string text);
    }
    
    public interface ITextCompareEngineEx : Devart.Shell.ITextCompareEngine {
        bool IgnoreSpaces { get; set; }
        bool IgnoreNewLines { get; set; }
        bool IgnoreCase { get; set; }
        bool IgnoreComments { get; set; }
        Devart.Shell.SymbolComparisonType SymbolComparison { get; set; }
        int MaxCompareArea { get; set; }
        int MaxSymbolsToCompare { get; set; }
        bool FindSimilarLines { get; set; }
        bool UseQuickSimilarFinding { get; set; }

        /// <summary>
        /// The first overload returns its results; the second takes text already split into lines
        /// and a caller-supplied list of StructureResult, and returns nothing.
        /// </summary>
        Devart.Shell.ITextCompareResults CompareTexts(string sourceText, string targetText,
            Devart.Shell.TextCompare.ILexicalParser sourceLexicalParser, Devart.Shell.TextCompare.ILexicalParser targetLexicalParser);
        void CompareTexts(string[] sourceLines, string[] targetLines, List<StructureResult> structureResults,
            Devart.Shell.TextCompare.ILexicalParser sourceLexicalParser, Devart.Shell.TextCompare.ILexicalParser targetLexicalParser);
        }
  
    public interface IWrappedParser : System.IDisposable {
        Devart.Shell.TextCompare.LexemType TokenType { get; }
        string Token { get; }
        int Line { get; }
        bool IsCompoundToken { get; }
        Devart.Shell.TextCompare.ILexicalParserOptions Options { get; set; }
        bool NextToken();
    }
}
