/*
 * Holds the integer command ids of the diagram toolbar. DynamicToolbar pairs each id with the 97
 * standard command set guid when it registers the Diagram commands. An id means a command only
 * together with that guid.
 */
using Devart.Shell.Vs;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.SytaTor.Vs;
using Devart.Shell;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.Vs
{
	/// <summary>
	/// Specifies const command id for the Diagram toolbar.
	/// </summary>
	internal static class CommandsDiagram
	{
		/// <summary>
		/// The seven alignment ids together fill 1 to 7, but they are not assigned in declaration
		/// order.
		/// </summary>
		internal const int AlignToGrid						= 5;
		internal const int AlignLefts						= 3;
		internal const int AlignHCenters					= 2;
		internal const int AlignRights						= 4;
		internal const int AlignTops						= 6;
		internal const int AlignVCenters					= 7;
		internal const int AlignBottoms						= 1;
		internal const int MakeSameWidth					= 37;
		internal const int MakeSameHeight					= 36;
		internal const int SizeToGrid						= 39;
		internal const int HorizSpaceEqual					= 24;
		internal const int HorizSpaceConcatenate			= 23;
		internal const int HorizSpaceMakeEqual				= 22;
		internal const int HorizSpaceRemove					= 21;
		internal const int VertSpaceEqual					= 49;
		internal const int VertSpaceConcatenate				= 48;
		internal const int VertSpaceMakeEqual				= 47;
		internal const int VertSpaceRemove					= 46;
		internal const int BringToFront						= 11;
		internal const int SendToBack						= 33;
		/// <summary>
		/// LayoutDiagram is the only id here above 49; all the others lie between 1 and 49, with
		/// gaps.
		/// </summary>
		internal const int LayoutDiagram					= 190;
	}
}
