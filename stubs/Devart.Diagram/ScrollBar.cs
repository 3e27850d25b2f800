// Stand-in for the Devart.Diagram engine's scroll bar contract: the host's scroll bar control that the diagram's view sets its range and position on and listens to (004's diagram scroll bars implement it).
using System.Windows.Forms;

namespace Devart.Diagram
{
    public interface IScrollBar
    {
        Control Control { get; }
        event ScrollEventHandler Scroll;
        int Minimum { set; }
        int Maximum { set; }
        int Value { set; }
        int LargeChange { set; }
        bool Enabled { get; set; }
    }
}
