/*
 * Describes a named command bar with a type, visibility and a collection of controls, which can
 * add a control for a command at a position, remove a control, delete itself and show itself as a
 * popup.
 */
using System;
using System.Drawing;

namespace Devart.Shell
{
    public interface ICommandBar
    {
        string Name { get; }
        string DisplayName { get; }
        Guid Id { get; }
        string ParentName { get; }
        CommandBarType Type { get; }
        Visibility Visibility { get; set; }
        bool Visible { get; set; }
        ICommandBarControlCollection Controls { get; }
        ICommandBarControl AddControl(ICommand command, CommandBarControlType type,int position);
        void Delete();
        void RemoveControl(ICommandBarControl control);
        void ShowPopup(Point position, ICommandTarget priorCommandTarget);
    }
}
