using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Compare;

namespace Devart.SytaTor.TextComparer
{
    /// <summary>
    /// Specifies colors used in Differences Panel.
    /// </summary>
    public enum DiffPaletteColors
    {
        /// <summary>
        /// Gets a color used to render source block.
        /// </summary>
        ModifiedSourceBlock,
        /// <summary>
        /// Gets a color used to render target block.
        /// </summary>
        ModifiedTargetBlock,
        /// <summary>
        /// Gets a color used to highlight modified lines of source block.
        /// </summary>
        ModifiedSourceBlockHighlight,
        /// <summary>
        /// Gets a color used to highlight modified lines of target block.
        /// </summary>
        ModifiedTargetBlockHighlight,
        /// <summary>
        /// Gets a color used to render inserted text.
        /// </summary>
        OnlyInTargetBlock,
        /// <summary>
        /// Gets a color used to render removed text.
        /// </summary>
        OnlyInSourceBlock,
        /// <summary>
        /// Gets a color used to render moved text.
        /// </summary>
        MovedBlock,
        /// <summary>
        /// Gets a color used to render borders of units.
        /// </summary>
        Border,
        /// <summary>
        /// Gets a color used to render borders of conflicted units.
        /// </summary>
        ConflictBorder,
        /// <summary>
        /// Gets a color used to render selection.
        /// </summary>
        SelectionLine,
    }

    /// <summary>
    /// Represents host for Data Compare control of Differences Panel.
    /// </summary>
    public interface IComparableHost : IDisposable
    {
        /// <summary>
        /// Occurs when text editor is being rendered to perform drawing of diff symbols.
        /// </summary>
        event RenderEventHandler Render;

        /// <summary>
        /// gets the editor control this instance wraps around.
        /// </summary>
        /// <returns>an instance of a text editor.</returns>
        ITextEditorEx GetEditor();

        /// <summary>
        /// Changes the parent control of all comparable items.
        /// </summary>
        /// <param name="svcProvider">containing service.</param>
        /// <param name="parentControl">a parent control.</param>
        void SetParent(IServiceProvider svcProvider, Control parentControl);

        /// <summary>
        /// Updates the source code of an underlying ITextEditorEx control.
        /// </summary>
        /// <param name="serverInformation">server information.</param>
        void UpdateEditorSourse(IServerInformation serverInformation);
    }

    /// <summary>
    /// Represents text that will be used in compare engine.
    /// </summary>
    public interface ICompareTextInfo
    {
        /// <summary>
        /// Gets source code in form of array of lines.
        /// </summary>
        string[] Lines { get; }

        /// <summary>
        /// Gets source code as text.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Gets parser used for specified text.
        /// </summary>
        ILexicalParser LexicalParser { get; }

        /// <summary>
        /// Gets specified conflict blocks.
        /// </summary>
        IList<ConflictBlock> ConflictBlocks { get; }

        /// <summary>
        /// Gets source code in specified range.
        /// </summary>
        /// <param name="startLine">Start line of the text range.</param>
        /// <param name="endLine">Last line of the text range.</param>
        string GetText(int startLine, int endLine);
    }

    /// <summary>
    /// Draws diff marks on the editor; y1 and y2 bound the vertical span of a block.
    /// </summary>
    public interface IDiffEditorRenderer
    {
        /// <summary>
        /// The conflict, active and merged flags let a block be drawn differently from plain blocks
        /// in the same state.
        /// </summary>
        void DrawBlock(int y1, int y2, ComparisonState state, bool isConflicted, bool isActiveBlock, bool isMergedBlock);
        void DrawMovedBlock(int y1, int y2);
        /// <summary>
        /// isSource chooses the side the merge button belongs to, and x and y give its position.
        /// </summary>
        void DrawButton(SyncMode syncMode, MergeButtonState buttonState, bool isSource, int x, int y);
        void DrawSelectionLine(int x, int y1, int y2);
    }

    /// <summary>
    /// Represents a collection of colors used in Differences Panel.
    /// </summary>
    public interface IDiffPalette
    {
        /// <summary>
        /// Occurs when palette color is changed.
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        /// Signalizes to clients that several changes are being made.
        /// </summary>
        void BeginUpdate();

        /// <summary>
        /// Signalizes to clients that changes will no longer being made.
        /// </summary>
        void EndUpdate();

        /// <summary>
        /// Returns the color that represents a specified DiffPalette.
        /// </summary>
        /// <param name="paletteColor">Palette color to evaluate.</param>
        /// <returns>an instance of Color.</returns>
        Color GetColor(DiffPaletteColors paletteColor);

        /// <summary>
        /// Changes the color used to render specified DiffPalette.
        /// </summary>
        /// <param name="paletteColor">Palette color to change.</param>
        /// <param name="value">A new color value.</param>
        void SetColor(DiffPaletteColors paletteColor, Color value);
    }

    /// <summary>
    /// Represents component that supports diff rendering.
    /// </summary>
    public interface IDiffRendererSupport
    {
        /// <summary>
        /// Occurs when control is being rendered to perform drawing of diff symbols.
        /// </summary>
        event RenderEventHandler Render;
    }

    /// <summary>
    /// Represents component that supports diff symbols.
    /// </summary>
    public interface IDiffTagsSupport
    {
        /// <summary>
        /// Sets new diff tags for component.
        /// </summary>
        /// <param name="spans">a collection of spans that should represent diff tags.</param>
        void SetDiffTags(ICollection<TextSpan> spans);
    }

    /// <summary>
    /// Provides information about encoding.
    /// </summary>
    public interface IEncodingProvider
    {
        /// <summary>
        /// Gets information about encoding.
        /// </summary>
        /// <param name="encoding">Instance of text encoding.</param>
        /// <param name="eol">End of line symbols.</param>
        void GetEncodingInfo(out Encoding encoding, out string eol);
    }

    /// <summary>
    /// Represents lexical parser.
    /// </summary>
    public interface ILexicalParser
    {
        /// <summary>
        /// Gets parser options.
        /// </summary>
        ILexicalParserOptions Options { get; }

        /// <summary>
        /// Parses text.
        /// </summary>
        /// <param name="text">Specified text for parsing.</param>
        /// <returns>Returns parsed lists of lexemes.</returns>
        List<LexemsString> Parse(string text);
    }

    /// <summary>
    /// Options that change how a lexical parser reads text.
    /// </summary>
    public interface ILexicalParserOptions
    {
        /// <summary>
        /// Gets or sets a parser option indicating whether the case of specified text should be ignored.
        /// </summary>
        bool IgnoreCase { get; set; }
    }

    /// <summary>
    /// Represents compare engine ex.
    /// </summary>
    public interface ITextCompareEngineEx : ITextCompareEngine
    {
        /// <summary>
        /// Gets or sets whether white spaces should be ignored while engine comparing.
        /// </summary>
        bool IgnoreSpaces { get; set; }

        /// <summary>
        /// Gets or sets whether new lines should be ignored while engine comparing.
        /// </summary>
        bool IgnoreNewLines { get; set; }

        /// <summary>
        ///  Gets or sets whether letter case should be ignored while engine comparing.
        /// </summary>
        bool IgnoreCase { get; set; }

        /// <summary>
        /// Gets or sets whether comments should be ignored while engine comparing.
        /// </summary>
        bool IgnoreComments { get; set; }

        /// <summary>
        /// Gets or sets the mode that defines rules of symbol comparison.
        /// </summary>
        SymbolComparisonType SymbolComparison { get; set; }

        /// <summary>
        /// Gets or sets value that specifies max comparee area.
        /// </summary>
        int MaxCompareArea { get; set; }

        /// <summary>
        /// Gets or sets value that specifies max symbols to compare.
        /// </summary>
        int MaxSymbolsToCompare { get; set; }

        /// <summary>
        /// Gets or sets value that specifies to find similar lines.
        /// </summary>
        bool FindSimilarLines { get; set; }

        /// <summary>
        /// Gets or sets value that specifies to use quick engine.
        /// </summary>
        bool UseQuickSimilarFinding { get; set; }

        /// <summary>
        /// Compares texts with inner structure analysis.
        /// </summary>
        /// <param name="sourceInfo">source text and parser.</param>
        /// <param name="targetInfo">target text and parser.</param>
        /// <returns>Returns a compare results.</returns>
        ITextCompareResults CompareTexts(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo);

        /// <summary>
        /// Compares texts with inner structure analysis.
        /// </summary>
        /// <param name="sourceInfo">source text and parser.</param>
        /// <param name="targetInfo">target text and parser.</param>
        /// <param name="structureResults">start structure.</param>
        void CompareTexts(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo, IList<StructureResult> structureResults);
    }

    /// <summary>
    /// Represents wrapped lexical parser.
    /// </summary>
    public interface IWrappedParser : IDisposable
    {
        /// <summary>
        /// Gets an instance of token type.
        /// </summary>
        LexemType TokenType { get; }

        /// <summary>
        /// Gets an instance of current token.
        /// </summary>
        string Token { get; }

        /// <summary>
        /// Gets the start line of current token.
        /// </summary>
        int StartLine { get; }

        /// <summary>
        /// Gets the end line of current token.
        /// </summary>
        int EndLine { get; }

        /// <summary>
        /// Gets whether current token is compound.
        /// </summary>
        bool IsCompoundToken { get; }

        /// <summary>
        /// Gets or sets parser options.
        /// </summary>
        ILexicalParserOptions Options { get; set; }

        /// <summary>
        /// Move pointer to next token. Returns <c>true</c> if there is any token.
        /// </summary>
        /// <returns>Returns true if next token is present.</returns>
        bool NextToken();
    }

    /// <summary>
    /// Specifies the kind of a lexeme.
    /// </summary>
    public enum LexemType : byte
    {
        /// <summary>
        /// The underlying type is byte, so every lexeme kind must fit in one byte.
        /// </summary>
        Keyword,
        Number,
        Identifier,
        String,
        Chars,
        Comment,
        Directive,
        Region,
        Ignore,
    }

    /// <summary>
    /// Determines the state of merge button.
    /// </summary>
    public enum MergeButtonState
    {
        /// <summary>
        /// Specifies the state of disabled button.
        /// </summary>
        Disabled,
        /// <summary>
        /// Specifies the state of normal button.
        /// </summary>
        Normal,
        /// <summary>
        /// Specifies the state of pressed button.
        /// </summary>
        Pressed,
    }

    /// <summary>
    /// Handler for the Render event that the diff renderer support and comparable host raise.
    /// </summary>
    public delegate void RenderEventHandler(object sender, RenderEventArgs e);

    /// <summary>
    /// Chooses whether collapsible regions are expanded, collapsed, or decided automatically.
    /// </summary>
    public enum SmartCollapseBehavior
    {
        /// <summary>
        /// The choice is left to the control.
        /// </summary>
        Auto,
        /// <summary>
        /// Regions are shown expanded.
        /// </summary>
        Expand,
        /// <summary>
        /// Regions are shown collapsed.
        /// </summary>
        Collapse,
    }

    /// <summary>
    /// Defines the terms for synchronization process.
    /// </summary>
    [Flags]
    public enum SyncMode
    {
        /// <summary>
        /// Defines the process of comparee text replacement with compared text fragment.
        /// </summary>
        Replace            = 0x00,
        /// <summary>
        /// Defines the process of comparee fragment deletion.
        /// </summary>
        Remove             = 0x01,
        /// <summary>
        /// Defines the process of compared fragment insert before comparee text.
        /// </summary>
        InsertBefore       = 0x02,
        /// <summary>
        /// Defines the process of compared fragment insert after comparee text.
        /// </summary>
        InsertAfter        = 0x03,
        /// <summary>
        /// Defines the process of compared selected text insert to comparee text. Comparee selection starts from the beginning of comparee current line.
        /// </summary>
        Selection          = 0x10,
    }

    /// <summary>
    /// Indicates unit of compare or merge panel.
    /// </summary>
    public enum UnitIndex
    {
        /// <summary>
        /// No unit is defined.
        /// </summary>
        None,
        /// <summary>
        /// First unit on compare or merge panel.
        /// </summary>
        First,
        /// <summary>
        /// Second unit on compare or merge panel.
        /// </summary>
        Second,
        /// <summary>
        /// Third unit on compare or merge panel.
        /// </summary>
        Third,
        /// <summary>
        /// Fourth unit on compare or merge panel.
        /// </summary>
        Fourth
    }
}
