using System.Windows.Forms;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
    /// <summary>
    /// The check box of a column row on the query diagram (is the column in the select list): a button whose shape
    /// is the three-state check shape; a click flips its state and raises Click, and the row's controller sets the state from the statement.
    /// </summary>
    public class ThreeStateCheckController : ButtonControllerBase
    {
        public ThreeStateCheckController(ControllerService controllerService) : base(controllerService) { }

        protected override IShape CreateShape() { return new ThreeStateCheckShape(ControllerService.ViewService, this) { Size = new SizeD(12, 12) }; }

        public CheckState CheckState
        {
            get { return ((ThreeStateCheckShape)Shape).CheckState; }
            set { ((ThreeStateCheckShape)Shape).CheckState = value; }
        }

        /// <summary>A click checks the box, or clears it when checked, before Click is raised (the row reads the new state).</summary>
        protected override void OnClick(System.EventArgs e)
        {
            CheckState = CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
            base.OnClick(e);
        }
    }
}
