using Devart.Shell.Common.Attributes;

namespace Devart.Shell
{
	/// <summary>
	/// Represents general output pane
	/// </summary>
	[OutputPane(Id="General", CanContainErrors=true, Image=(int)ProductIconId.Build, Name="OutputControlPaneGeneral", Resource=typeof(ShellSR), Order=0, ShowTime=true)]
#pragma warning disable 1591
	internal class GeneralOutputPane
#pragma warning restore 1591
	{
	}
}
