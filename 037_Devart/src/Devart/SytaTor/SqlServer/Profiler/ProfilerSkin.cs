using System.Collections.Generic;
using System.Drawing;
using Devart.Diagram;
using Devart.SytaTor;
using Devart.SytaTor.SqlServer.Profiler;
using Devart.Shell;
using Devart.Shell.Common.Model;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.SqlServer.Profiler
{
	/// <summary>
	/// Holds the colours and font used for drawing the profiler diagram, and caches link pens by
	/// width. The colour properties keep their default values until UpdateFromVisualService is
	/// called. That call also disposes every cached pen, so a pen obtained earlier must not be used
	/// afterwards. Pens returned by GetLinkPen belong to the cache and should not be disposed by
	/// callers.
	/// </summary>
	internal sealed class ProfilerSkin
	{
		#region Private fields

		Dictionary<int, Pen> penCache;

		#endregion

		#region Public properties

		public Color BackColor
		{
			get;
			private set;
		}

		public Color ModelBackColor
		{
			get;
			private set;
		}

		public Color ModelForeColor
		{
			get;
			private set;
		}

		public Color LinkColor
		{
			get;
			private set;
		}

		public Font ItemFont
		{
			get;
			private set;
		}

		#endregion

		#region Constructor

		public ProfilerSkin()
		{
			penCache = new Dictionary<int, Pen>();
			WinUtils.FixFPU();
			ItemFont = new Font("Tahoma", 8F); ;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Pens are cached by width and rebuilt after UpdateFromVisualService changes LinkColor.
		/// </summary>
		public Pen GetLinkPen(int width)
		{
			Pen pen;
			if (penCache.TryGetValue(width, out pen))
			{
				return pen;
			}
			// The pen takes the LinkColor current at creation time; this is why the cache is
			// emptied whenever LinkColor changes.
			pen = new Pen(LinkColor, width);
			penCache[width] = pen;
			return pen;
		}

		#endregion

		#region Public methods

		public void UpdateFromVisualService(IVisualStyleService visualService)
		{
			// The canvas and the model boxes share the same fill colour.
			BackColor = ModelBackColor = visualService.GetColor(SkinColors.MdiClient_FillPaint);
			ModelForeColor = visualService.GetColor(SkinColors.Window_Text);
			// Links use the label colour at alpha 180 out of 255, so they are partly transparent.
			LinkColor = Color.FromArgb(180, visualService.GetColor(SkinColors.Label));
			foreach (Pen cached in penCache.Values)
			{
				cached.Dispose();
			}
			penCache.Clear();
		}

		#endregion
	}
}
