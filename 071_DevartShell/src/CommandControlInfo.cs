/*
 * Holds the description of one command control: its control type, the command's name and group,
 * the bar it goes on, its position and width, the name of any attached command bar, and whether it
 * shows a caption. The constructor copies each argument into a public field.
 */
using System;
using Devart.Shell.Controls;

namespace Devart.Shell
{
  internal sealed class CommandControlInfo
  {
    public CommandBarControlType Type;
    public string CommandName;
    public string CommandGroup;
    public string CommandBarName;
    public int Position;
    public string AttachedCommandBar;
    public int Width;
    public bool ShowCaption;

    public CommandControlInfo(CommandBarControlType type, 
      string commandName, string commandGroup, string commandBarName,
      int position, string attachedCommandBar, int width, bool showCaption)
    {
      this.Type = type;
      this.CommandName = commandName;
      this.CommandGroup = commandGroup;
      this.CommandBarName = commandBarName;
      this.Position = position;
      this.AttachedCommandBar = attachedCommandBar;
      this.Width = width;
      this.ShowCaption = showCaption;
    }
  }
}
