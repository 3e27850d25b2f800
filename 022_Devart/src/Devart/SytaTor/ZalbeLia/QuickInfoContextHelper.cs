using Devart.SytaTor.LanguageService;
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;

namespace Devart.SytaTor.ZalbeLia
{
    public class QuickInfoContextHelper : ContextHelperBase
    {
        public QuickInfoContextHelper(IIocContainer container, IZalbeLiaController controller) : base(container, controller)
        {
        }

        /// <summary>
        /// Detects the identifier under the cursor by stacking identifier states, each one looking
        /// ahead past the cursor so the whole name is read.
        /// </summary>
        public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
        {
            SqlSyntaxSchema sqlSyntaxSchema = syntaxSchema as SqlSyntaxSchema;
            return new IdentifiersStackState(sqlSyntaxSchema, () => new LookAheadComplexIdentifierState(sqlSyntaxSchema));
        }

        protected override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, out Point cutOffset)
        {
            // Only the innermost identifier state is used to build the context and the cut offset;
            // the state must come from CreateState, or the cast fails.
            ComplexIdentifierStateBase lastState = ((IdentifiersStackState)state).LastState;
            cutOffset = GetCutOffset(lastState, relativePoint);
            return new ysxA.hsLw(lastState as LookAheadComplexIdentifierState, (SqlSyntaxSchema)container.Resolve<ISyntaxSchema>(), nameConverter, relativePoint);
        }

        /// <summary>
        /// Always reports a change, so quick info is recomputed on every request instead of being
        /// reused.
        /// </summary>
        public override bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
        {
            return true;
        }
    }
    /// <summary>
    /// Represents an information for QuickInfo window.
    /// </summary>
    public class QuickInfoData
    {
        /// <summary>
        /// QuickInfo data's header.
        /// </summary>
        public string Caption;

        /// <summary>
        /// Engine name of the described object.
        /// </summary>
        public string Engine;
        
        /// <summary>
        /// Description of an object.
        /// </summary>
        public string Description;

        /// <summary>
        /// Object icon index.
        /// </summary>
        public int ImageIndex;

        /// <summary>
        /// Object overlay index.
        /// </summary>
        public int OverlayIndex;

        /// <summary>
        /// List of properties describing an object.
        /// </summary>
        public List<Row> DataTable;

        /// <summary>
        /// Description in HTML form, alongside the plain Description.
        /// </summary>
        public string HtmlDescription;

        /// <summary>
        /// -1 means the row count is unknown or not applicable; real counts are zero or more.
        /// </summary>
        public long RowCount = -1;
    }

    /// <summary>
    /// An information for description window table cell.
    /// </summary>
    public class Cell
    {
        /// <summary>
        /// Cells cannot be changed after construction.
        /// </summary>
        private string _text;
        private int _imageIndex;
        private Color _foreColor;

        /// <summary>
        /// Text is drawn in the default colour, since Color.Empty means no colour was set.
        /// </summary>
        public Cell(string text, int imageIndex) : this(text, imageIndex, Color.Empty)
        {
        }

        public Cell(string text, int imageIndex, Color foreColor)
        {
            _text = text;
            _imageIndex = imageIndex;
            _foreColor = foreColor;
        }

        /// <summary>
        /// Represents text of cell.
        /// </summary>
        public string Text
        {
            get { return _text; }
        }

        /// <summary>
        /// Represents image index of cell.
        /// </summary>
        public int ImageIndex
        {
            get { return _imageIndex; }
        }

        /// <summary>
        /// Represents the color to use when drawing text within the cell.
        /// </summary>
        public Color ForeColor
        {
            get { return _foreColor; }
        }
    }

    /// <summary>
    /// An information for description window table.
    /// </summary>
    public class Row
    {
        private RowType _rowType;
        private int _imageIndex;
        private int _overlayIndex;

        /// <summary>
        /// Row' cells.
        /// </summary>
        public List<Cell> Cells;

        /// <summary>
        /// Image and overlay start at -1, meaning no image, so a row shows no icon unless one is
        /// set. Cells is left null until filled.
        /// </summary>
        public Row()
        {
            RowType = RowType.Default;
            ImageIndex = -1;
            OverlayIndex = -1;
        }

        public RowType RowType 
        { 
            get { return _rowType; }
            set { _rowType = value; }
        }

        /// <summary>
        /// Row's image index.
        /// </summary>
        public int ImageIndex 
        { 
            get { return _imageIndex; }
            set { _imageIndex = value; }
        }

        /// <summary>
        /// Row's overlay index.
        /// </summary>
        public int OverlayIndex 
        { 
            get { return _overlayIndex; }
            set { _overlayIndex = value; }
        }
    }
}
