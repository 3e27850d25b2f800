using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Common
{
	/// <summary>
	/// Specifies the target for the Propogate method.	
	/// </summary>
	public enum PropogateName
	{
		/// <summary>
		/// Specifies that the VisalStyle should be propogated.
		/// </summary>
		Style,
		/// <summary>
		/// Specifies that the BackgroundColor should be propogated.
		/// </summary>
		BackColor,
		/// <summary>
		/// Specifies that the ActiveColor should be propogated.
		/// </summary>
		ActiveColor,
		/// <summary>
		/// Specifies that the ActiveTextColor should be propogated.
		/// </summary>
		ActiveTextColor,
		/// <summary>
		/// Specifies that the InactiveTextColor should be propogated.
		/// </summary>
		InactiveTextColor,
		/// <summary>
		/// Specifies that the ResizeBarColor should be propogated.
		/// </summary>
		ResizeBarColor,
		/// <summary>
		/// Specifies that the ResizeBarVector should be propogated.
		/// </summary>
		ResizeBarVector,
		/// <summary>
		/// Specifies that the CaptionFont should be propogated.
		/// </summary>
		CaptionFont,
		/// <summary>
		/// Specifies that the TabControlFont should be propogated.
		/// </summary>
		TabControlFont,
		/// <summary>
		/// Specifies that the MinMax of WorkspaceZone should be propogated.
		/// </summary>
		ZoneMinMax,
		/// <summary>
		/// Specifies that the plain border of the WorkspaceVisualTabbed should be propogated.
		/// </summary>
		PlainTabBorder,
		/// <summary>
		/// Specifies that the FloatingInTaskBar of a FloatingWindow should be propogated.
		/// </summary>
		FloatingInTaskBar,
		/// <summary>
		/// Specifies that the FloatingIconInTaskBar of a FloatingWindow should be propogated.
		/// </summary>
		FloatingTaskBarIcon,
		/// <summary>
		/// Specifies that the AllowSideCaptions of a WorkspaceZone should be propogated.
		/// </summary>
		AllowSideCaptions,
		/// <summary>
		/// Specifies that the ShowAll of a AutoHideStrip should be propogated.
		/// </summary>
		StubsShowAll,
		/// <summary>
		/// Specifies that the AllowResize of a WorkspaceVisual should be propogated.
		/// </summary>
		AllowResize,
		/// <summary>
		/// When enabled it sets the TextRenderingHint for outlook2007 themes to ClearTypeGrindFit and disbales font smoothing for all the captions.
		/// </summary>
		Apply2007ClearType
  }
}
