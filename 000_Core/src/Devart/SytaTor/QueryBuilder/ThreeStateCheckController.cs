using System.Windows.Forms;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
    /// <summary>
    /// The check box of a column row on the query diagram (is the column in the select list): a button whose shape
    /// is the three-state check shape; a click raises Click, and the row's controller sets the state from the statement.
    /// </summary>
    public class ThreeStateCheckController : ButtonControllerBase
    {
        public ThreeStateCheckController(ControllerService controllerService) : base(controllerService) { }

        protected override IShape CreateShape() { return new ThreeStateCheckShape(ControllerService.ViewService, this); }

        public CheckState CheckState
        {
            get { return ((ThreeStateCheckShape)Shape).CheckState; }
            set { ((ThreeStateCheckShape)Shape).CheckState = value; }
        }
    }
}
