/*
 * Draws highlight markers as WPF adornments over a classic IVsTextView. It obtains the matching
 * IWpfTextView through the editor adapters service found in the component model behind the DTE
 * object. The markers live in a dictionary of marker lists keyed by string. Every layout change of
 * the WPF view triggers UpdateUI, which clears the exported adornment layer and redraws each
 * marker as a frozen drawing image placed over the marker geometry of its span. A marker is
 * skipped when its span check fails or when the buffer has moved past the view's snapshot. The
 * layer is ordered after the selection layer and before text, so highlights paint under the glyphs
 * but over the selection.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using System.Drawing;
using Point = System.Drawing.Point;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Text.Editor;
using System.Windows.Media;
using Microsoft.VisualStudio.Text;
using Brush = System.Windows.Media.Brush;
using Pen = System.Windows.Media.Pen;
using PixelFormat = System.Windows.Media.PixelFormat;
using Color = System.Windows.Media.Color;
using TextSpan = Devart.Shell.TextSpan;

using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.ComponentModelHost;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Utilities;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.Vs
{
	using Rect2D = System.Windows.Rect;
	using Devart.SytaTor.ZalbeLia;
	using System.Windows.Controls;
	using SizeF = System.Windows.Size;

	/// <summary>
	/// Implementation of TextHighlighterBase class.
	/// </summary>
	internal class TextHighlighter : TextHighlighterBase
	{
		#region Attributes
		/// <summary>
		/// This adornment layer is created so it is rendered above the selection layer.
		/// </summary>
		[Export(typeof(AdornmentLayerDefinition))]
		[Name("DevartFusionHighlightLayer")]
		[Order(After = "SelectionAndProvisionHighlight", Before = "Text")]
		private static readonly AdornmentLayerDefinition _highlightGroupLayer;
		/// <summary>
		/// Specifies an active text view.
		/// </summary>
		private IVsTextView m_activeTextView;
		/// <summary>
		/// Specifies a text lines.
		/// </summary>
		private IVsTextLines m_textLines;
		/// <summary>
		/// Specifies a wpf text view.
		/// </summary>
		private IWpfTextView m_wpfTextView;
		/// <summary>
		/// Specifies an adornment layer.
		/// </summary>
		private IAdornmentLayer layer;
		#endregion

		#region Constructors
		/// <summary>
		///    Initializes a new instance of the <see cref="TextHighlighter"/> class.
		/// </summary>
		/// <param name="zalbeLiaWindowHost"> An IZalbeLiaWindowHost object.</param>
		/// <param name="activeTextView"> An IVsTextView object.</param>
		/// <param name="dte"> A DTE2 object.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TextHighlighter(IZalbeLiaWindowHost zalbeLiaWindowHost, IVsTextView activeTextView, DTE2 dte)
			: base(zalbeLiaWindowHost, 64)
		{
			// Later steps depend on these fields: GetBuffer fills m_textLines, which Get_ViewSpan
			// reads on every redraw, and the view itself converts marker line and column pairs
			// into buffer positions.
			m_activeTextView = activeTextView;
			m_activeTextView.GetBuffer(out m_textLines);

			// The DTE object is cast to the OLE IServiceProvider to reach the SComponentModel
			// service. If that service does not yield an IComponentModel, the "as" gives null and
			// the chained GetService call throws NullReferenceException.
			IVsEditorAdaptersFactoryService svc = (new ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)dte).GetService(typeof(SComponentModel)) as IComponentModel).GetService<IVsEditorAdaptersFactoryService>();
			m_wpfTextView = svc.GetWpfTextView(m_activeTextView);
			// This subscription drives every redraw. Dispose removes it again; a new delegate for
			// the same target and method compares equal, so the removal matches this handler.
			m_wpfTextView.LayoutChanged += new EventHandler<TextViewLayoutChangedEventArgs>(OnWpfTextViewLayoutChanged);

			try
			{
				// GetAdornmentLayer throws when no layer with this name is exported. The catch
				// leaves layer null, Debug.Fail only reports in debug builds, and every later use
				// of layer checks for null.
				layer = m_wpfTextView.GetAdornmentLayer("DevartFusionHighlightLayer");
			}
			catch
			{
				System.Diagnostics.Debug.Fail("Highlight layer wasn't found.");
			}

			// The marker store starts empty, so the first UpdateUI only clears the layer.
			markers = new Dictionary<string, List<IHighlightTextMarker>>();
		}
		#endregion

		#region Methods
		#region TextHighlighterBase methods
		/// <summary>
		/// Updates markers on ZalbeLia window.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void UpdateUI()
		{
			// When CanUpdateUI is false, the existing adornments stay on screen unchanged rather
			// than being cleared.
			if (!CanUpdateUI)
			{
				return;
			}

			// Clearing first keeps adornments from the previous layout from piling up, because
			// each marker is added again below.
			if(layer != null)
				layer.RemoveAllAdornments();
			
			foreach (KeyValuePair<string, List<IHighlightTextMarker>> pair in markers)
			{
				foreach (IHighlightTextMarker marker in pair.Value)
				{
					UpdateMarkerUI(marker);
				}
			}
		}
		/// <summary>
		/// Gets list with visible markers.
		/// </summary>		
		/// <param name="group">Specifies group for markers.</param>
		/// <returns>List with visible markers.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IList<IHighlightTextMarker> GetVisibleMarkers(string group)
		{
			// Returns the base list for the group as it is; no check against the current view
			// happens here.
			return base.GetMarkers(group);
		}
		#endregion
		#region Event methods
		/// <summary>
		/// Runs on each LayoutChanged of the WPF view. Any exception from the redraw goes to
		/// ServiceManager.HandleException instead of propagating out of the editor's layout event.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnWpfTextViewLayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
		{
			try
			{
				UpdateUI();
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException(this, ex);
			}
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Keeps the marker's back color and sets alpha to 64 when proportion is true, otherwise
		/// 255. For example, a back color of (200, 100, 50) with proportion true gives ARGB (64,
		/// 200, 100, 50).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Color Get_MarkerColor(IHighlightTextMarker marker, bool proportion)
		{
			return Color.FromArgb(proportion ? (byte)64 : (byte)255, marker.BackColor.R, marker.BackColor.G, marker.BackColor.B);
		}
		/// <summary>
		/// Builds a span from the buffer start to the last line index and character index reported
		/// by the text lines.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private TextSpan Get_ViewSpan()
		{
			int iLastLine, iLastCharIndex;
			m_textLines.GetLastLineIndex(out iLastLine, out iLastCharIndex);
			return new TextSpan(0, 0, iLastCharIndex, iLastLine);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateMarkerUI(IHighlightTextMarker marker)
		{
			// The version check skips drawing while the buffer's current snapshot is newer than
			// the view's. Positions mapped against the older view snapshot could then point at the
			// wrong text; the next layout change redraws.
			if (m_wpfTextView.IsClosed ||
				(Get_ViewSpan().Contains(marker.Span.Start)) != 0 ||
				(m_wpfTextView.TextBuffer.CurrentSnapshot.Version.VersionNumber != m_wpfTextView.TextSnapshot.Version.VersionNumber))
			{
				return;
			}
			int xStart;
			int xEnd;
			int iTemp;
			// GetNearestPosition turns a line and column into an absolute character position; the
			// out virtual-space value is not used. The span's top and left give the start, and its
			// bottom and right give the end.
			m_activeTextView.GetNearestPosition(marker.Span.Top, marker.Span.Left, out xStart, out iTemp);
			m_activeTextView.GetNearestPosition(marker.Span.Bottom, marker.Span.Right, out xEnd, out iTemp);
			// Span.FromBounds throws ArgumentOutOfRangeException if the end position comes before
			// the start.
			SnapshotSpan span = new SnapshotSpan(m_wpfTextView.TextSnapshot, Span.FromBounds(xStart, xEnd));
			// GetMarkerGeometry returns null when the span is not on the formatted lines, and then
			// nothing is drawn for this marker.
			System.Windows.Media.Geometry geometry = m_wpfTextView.TextViewLines.GetMarkerGeometry(span);

			if (geometry != null)
			{
				Brush brush = null;
				if (marker.DrawBackground)
				{
					// The background is the back color at alpha 64, so text stays readable through
					// it. Freezing makes the brush immutable and cheaper for WPF to render.
					brush = new SolidColorBrush(Color.FromArgb(64, marker.BackColor.R, marker.BackColor.G, marker.BackColor.B));
					brush.Freeze();
				}
				Pen pen = null;
				if (marker.DrawBorder)
				{
					// The border is drawn opaque and one unit wide. Dot, Dash, DashDot and
					// DashDotDot map to dash arrays measured in pen widths; any other style keeps
					// the pen's solid default.
					SolidColorBrush pbrush = new SolidColorBrush(Color.FromArgb(255, marker.BorderColor.R, marker.BorderColor.G, marker.BorderColor.B));
					pbrush.Freeze();
					pen = new Pen(pbrush, 1.0);
					if (marker.BorderStyle == System.Drawing.Drawing2D.DashStyle.Dot)
						pen.DashStyle = new DashStyle(new List<double> { 0, 2 }, 0);
					else if (marker.BorderStyle == System.Drawing.Drawing2D.DashStyle.Dash)
						pen.DashStyle = new DashStyle(new List<double> { 2, 2 }, 0);
					else if (marker.BorderStyle == System.Drawing.Drawing2D.DashStyle.DashDot)
						pen.DashStyle = new DashStyle(new List<double> { 2, 2, 0, 2 }, 0);
					else if (marker.BorderStyle == System.Drawing.Drawing2D.DashStyle.DashDotDot)
						pen.DashStyle = new DashStyle(new List<double> { 2, 2, 0, 2, 0, 2 }, 0);
					pen.Freeze();
				}

				// Either brush or pen may be null here, giving a fill-only or border-only drawing.
				GeometryDrawing drawing = new GeometryDrawing(brush, pen, geometry);
				drawing.Freeze();

				DrawingImage drawingImage = new DrawingImage(drawing);
				drawingImage.Freeze();

				System.Windows.Controls.Image image = new System.Windows.Controls.Image();
				image.Source = drawingImage;

				// The image is placed at the top-left of the geometry bounds, so the drawing lines
				// up with the marked text.
				System.Windows.Controls.Canvas.SetLeft(image, geometry.Bounds.Left);
				System.Windows.Controls.Canvas.SetTop(image, geometry.Bounds.Top);

				// The adornment is tied to the span and positioned relative to the text, so it
				// moves with the text as the view scrolls.
				if (layer != null)
					layer.AddAdornment(AdornmentPositioningBehavior.TextRelative, span, null, image, null);
			}
		}
		#endregion

		#region IDisposable methods
		/// <summary>
		/// Releases all resources used by this highlighter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Dispose()
		{
			// Disposes the base first, then unsubscribes, then runs one last UpdateUI. That final
			// call clears the layer and redraws from whatever markers remain after the base
			// disposal, unless CanUpdateUI is false.
			base.Dispose();
			m_wpfTextView.LayoutChanged -= new EventHandler<TextViewLayoutChangedEventArgs>(OnWpfTextViewLayoutChanged);
			UpdateUI();
		}
		#endregion
		#endregion
	}
}
