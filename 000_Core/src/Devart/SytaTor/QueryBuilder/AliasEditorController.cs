using System.Drawing;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
    /// <summary>
    /// The alias in the header of a table on the query diagram: a label that shows the table's display text and is
    /// edited in place starting from its alias (EditText); the set-text handlers that the table adds to it take the edit.
    /// </summary>
    public class AliasEditorController : InteractionController, IInlineEditorController
    {
        public AliasEditorController(ControllerService controllerService) : base(controllerService, null) { }

        private LabelShape Label => (LabelShape)Shape;

        protected override IShape CreateShape() { return new LabelShape(ControllerService.ViewService, this); }

        public string Text { get { return Label.Text; } set { Label.Text = value; } }

        /// <summary>The text an edit starts from.</summary>
        public string EditText { get; set; }

        public bool EnableEllipsis { get { return Label.EnableEllipsis; } set { Label.EnableEllipsis = value; } }

        public Font Font { get { return Label.Font; } set { Label.Font = value; } }

        public Color ForeColor { get { return Label.ForeColor; } set { Label.ForeColor = value; } }
    }
}
