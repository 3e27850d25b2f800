/*
 * Hosts a query diagram with a watermark label, replaced scroll bars and an inline editor factory,
 * and keeps its colors in step with the shell's visual style. Each StyleChanged event has the
 * subclass build a theme through CreateTheme. That theme replaces and disposes the registered
 * IDiagramTheme, and its colors are copied into the view palette. The background color then goes
 * to the root model, ThemeChanged is raised and the model is rebound. The first binding that has a
 * root model applies the theme once, so a diagram is themed before any style change.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Devart.Diagram;
using Devart.SytaTor.Diagram.Theme;
using Devart.Shell;

namespace Devart.SytaTor.QueryBuilder
{
	internal abstract class QueryDiagramBase : Devart.Diagram.Diagram
	{
		private readonly Lk3T watermarkLabel;

		/// <summary>
		/// Cleared the first time OnBindModel sees a root model, so the startup theme pass runs
		/// once.
		/// </summary>
		private bool themeNotApplied = true;

		/// <summary>
		/// Stays SystemColors.Window until a theme sets it, and ApplyBackground copies it onto the
		/// root model.
		/// </summary>
		private Color backgroundColor = SystemColors.Window;

		public QueryDiagramBase(string c, IServiceProvider e)
			: base(c, e)
		{
			Lk3T lk3T = watermarkLabel = new Lk3T(this)
			{
				Name = "watermark"
			};
			lk3T.sk3Z(true);
			((Control)watermarkLabel).BackColor = Color.Transparent;
			((LabelControl)watermarkLabel).HyperlinkClick += OnWatermarkHyperlinkClick;
			base.ViewService.DrawService.DiagramControl.SetScrollBars(new zk9f(), new Yk9c());
			((ServiceProviderBase)base.ViewService).RemoveService(typeof(IInlineEditorFactory));
			((ServiceProviderBase)base.ViewService).AddService(typeof(IInlineEditorFactory), new Ak9A());
			ServiceManager.VisualStyle.StyleChanged += OnVisualStyleChanged;
			base.ModelService.BindModel += OnBindModel;
		}

		protected override void Dispose(bool c)
		{
			// Detaches the StyleChanged handler attached in the constructor.
			ServiceManager.VisualStyle.StyleChanged -= OnVisualStyleChanged;
			base.Dispose(c);
		}

		/// <summary>
		/// Called on every style change and at first binding. The returned theme is registered as
		/// IDiagramTheme and is disposed when the next theme replaces it, if it implements
		/// IDisposable.
		/// </summary>
		protected abstract IDiagramTheme CreateTheme(IVisualStyleService p);

		public string WatermarkText
		{
			get
			{
				return ((Control)watermarkLabel).Text;
			}
			set
			{
				((Control)watermarkLabel).Text = value;
			}
		}

		private Color BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				backgroundColor = value;
			}
		}

		public event EventHandler ThemeChanged;

		private void OnVisualStyleChanged(object c, EventArgs e)
		{
			// The sender must be the visual style service, which is why OnBindModel passes
			// ServiceManager.VisualStyle.
			IVisualStyleService visualStyleService = (IVisualStyleService)c;
			// BeginUpdate, with EndUpdate in the finally block, batches all palette changes into
			// one update, even when a step throws.
			base.ViewService.DrawService.BeginUpdate();
			try
			{
				// The new theme is built before the old one is disposed and unregistered.
				IDiagramTheme diagramTheme = CreateTheme(visualStyleService);
				(((ServiceProviderBase)base.ViewService).GetService<IDiagramTheme>() as IDisposable)?.Dispose();
				((ServiceProviderBase)base.ViewService).RemoveService(typeof(IDiagramTheme));
				((ServiceProviderBase)base.ViewService).AddService(typeof(IDiagramTheme), diagramTheme);
				base.ViewService.Options.ViewOptions.ShadowColor = diagramTheme.ShadowColor;
				base.ViewService.Palette.OverviewResponsePen.Color = diagramTheme.SelectionBorderColor;
				base.ViewService.Palette.OverviewResponseColor = diagramTheme.SelectionBackColor;
				base.ViewService.Palette.GridColor = diagramTheme.GridColor;
				base.ViewService.Palette.ResizePen.Color = visualStyleService.GetColor(SkinColors.GridLinesRowColor);
				base.ViewService.Palette.PrimaryResizePen.Color = visualStyleService.GetColor(SkinColors.WorkspaceTextColor);
				Color color;
				// Chained assignment: the theme's BackColor goes to ResizeBrush,
				// BackgroundFocusPen and the BackgroundColor property.
				base.ViewService.Palette.ResizeBrush.Color = (color = (base.ViewService.Palette.BackgroundFocusPen.Color = diagramTheme.BackColor));
				BackgroundColor = color;
				Pen defaultPen = base.ViewService.Palette.DefaultPen;
				// Likewise, ForeColor goes to FocusedPortBrush, CenteredPen and DefaultPen.
				base.ViewService.Palette.FocusedPortBrush.Color = (color = (base.ViewService.Palette.CenteredPen.Color = diagramTheme.ForeColor));
				defaultPen.Color = color;
				base.ViewService.Palette.FocusPen = new Pen(diagramTheme.ForeColor, 1f)
				{
					DashStyle = DashStyle.Dot,
					LineJoin = LineJoin.Bevel,
					DashCap = DashCap.Round,
					Alignment = PenAlignment.Center
				};
				base.ViewService.Palette.ButtonFaceColor = Color.FromArgb(40, 100, 230);
				// The root model gets the new background before ThemeChanged subscribers run.
				ApplyBackground(base.ModelService);
				EventHandler eventHandler = ThemeChanged;
				if (eventHandler != null)
				{
					eventHandler(visualStyleService, e);
				}
				// Rebinding only happens when the root model exists and has children, so existing
				// elements are bound again after the theme change. Empty diagrams skip it.
				if (base.ModelService.RootModel != null && ((ITreeItem<IModel>)base.ModelService.RootModel).Children.Count > 0)
				{
					base.ModelService.RemoveModelBinding();
					base.ModelService.RestoreModelBinding();
				}
			}
			finally
			{
				base.ViewService.DrawService.EndUpdate();
			}
		}

		private void OnBindModel(object c, EventArgs e)
		{
			ModelService modelService = (ModelService)c;
			// A binding without a root model leaves the flag set, so the theme is applied on a
			// later binding.
			if (themeNotApplied && modelService.RootModel != null)
			{
				themeNotApplied = false;
				OnVisualStyleChanged(ServiceManager.VisualStyle, EventArgs.Empty);
			}
			// Runs on every binding, because each binding may bring a different root model.
			ApplyBackground((ModelService)c);
		}

		/// <summary>
		/// The watermark's hyperlink shows the Explorer tool window, and does nothing if that
		/// window is not found.
		/// </summary>
		private void OnWatermarkHyperlinkClick(object c, HyperlinkClickEventArgs e)
		{
			((IWindow)ServiceManager.Windows.FindToolWindow(ToolWindows.Explorer))?.Show();
		}

		/// <summary>
		/// Does nothing when no root model is bound.
		/// </summary>
		private void ApplyBackground(ModelService c)
		{
			IRootModel rootModel = c.RootModel;
			if (rootModel != null)
			{
				((ILayerModel)rootModel).BackgroundColor = BackgroundColor;
				((ILayerModel)rootModel).BackgroundEnabled = true;
			}
		}
	}
}
