/*
 * A diagram base class that shows a wrapping watermark text, installs its own scroll bars and
 * inline editor factory, and rebuilds its theme whenever the shared visual style changes.
 * Subclasses supply the theme through OnSelectStyle. OnStyleChanged disposes the previous theme
 * service, registers the new one, copies its colors into the view palette and root background,
 * raises StyleChanged, and rebinds a non-empty model. The first model bind that has a root applies
 * the style once. Dispose detaches from the shared style event.
 */
using System;
using System.Drawing;
using Devart.Diagram;
using Devart.Shell;
using DevExpress.Utils;
using Devart.SytaTor.Diagram.Theme;

namespace Devart.SytaTor.Diagram.Main.Basics.Diagram
{
	internal abstract class WatermarkDiagram : Devart.Diagram.Diagram
	{
		#region Fields

		/// <summary>
		/// Created in the constructor; clicking a hyperlink in it opens the Explorer tool window
		/// through OnHyperlink.
		/// </summary>
		private readonly Watermark _watermark;
		/// <summary>
		/// Backing delegate for StyleChanged, raised near the end of OnStyleChanged after the
		/// palette has been updated.
		/// </summary>
		private EventHandler _onStyleChanged;
		/// <summary>
		/// Stays true until the first model bind that has a root model; OnModelBinded then clears
		/// it and applies the style that one time.
		/// </summary>
		private bool _autoSelectStyle = true;
		/// <summary>
		/// Background copied to the root model by UpdateVisibility; it stays SystemColors.Window
		/// until a theme sets it in OnStyleChanged.
		/// </summary>
		private Color _backColor = SystemColors.Window;

		#endregion

		/// <summary>
		/// Called inside OnStyleChanged between BeginUpdate and EndUpdate; its colors are read at
		/// once, so a null result throws at the first color read.
		/// </summary>
		protected abstract IDiagramTheme OnSelectStyle(IVisualStyleService visualStyleService);

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="WatermarkDiagram"/> class.
		/// </summary>
		/// <param name="name">The name of diagram.</param>
		/// <param name="serviceProvider">The service provider to be used.</param>
		public WatermarkDiagram(string name, IServiceProvider serviceProvider)
			: base(name, serviceProvider)
		{
			_watermark = new Watermark(this);
			_watermark.Name = "watermark";
			_watermark.SetWordWrap(true);
			_watermark.BackColor = Color.Transparent;
			_watermark.HyperlinkClick += OnHyperlink;

			ViewService.DrawService.DiagramControl.SetScrollBars(new HorizontalScrollBar(), new VerticalScrollBar());

			// the inline editor factory service is replaced with the diagram's own one
			ViewService.RemoveService(typeof(IInlineEditorFactory));
			ViewService.AddService(typeof(IInlineEditorFactory), new DiagramInlineEditorFactory());

			// The service is shared across the application, so this subscription is removed again
			// in Dispose.
			ServiceManager.VisualStyle.StyleChanged += OnStyleChanged;
			ModelService.BindModel += OnModelBinded;
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Unsubscribes from the shared visual style service so that a disposed diagram stops
		/// reacting to style changes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			ServiceManager.VisualStyle.StyleChanged -= OnStyleChanged;
			base.Dispose(disposing);
		}

		#endregion

		#region Properties

		public string WatermarkText
		{
			get { return _watermark.Text; }
			set { _watermark.Text = value; }
		}

		/// <summary>
		/// Gets the color of the background.
		/// </summary>
		new private Color BackColor 
		{
			get { return _backColor; }
		}

		#endregion

		#region Event Handlers

		private void OnStyleChanged(object sender, EventArgs e)
		{
			// The cast requires the sender to be the visual style service; OnModelBinded passes
			// ServiceManager.VisualStyle for this reason.
			IVisualStyleService visualStyleService = (IVisualStyleService)sender;
			// BeginUpdate batches all palette changes into one repaint; the finally block makes
			// sure EndUpdate runs even if theme selection throws.
			ViewService.DrawService.BeginUpdate();
			try
			{
				IDiagramTheme skin = OnSelectStyle(visualStyleService);
				// The previous theme is disposed before its service entry is replaced, because
				// after the replacement it can no longer be reached.
				IDisposable oldSkin = ViewService.GetService<IDiagramTheme>() as IDisposable;
				if (oldSkin != null)
					oldSkin.Dispose();
				ViewService.RemoveService(typeof(IDiagramTheme));
				ViewService.AddService(typeof(IDiagramTheme), skin);

				ViewService.Options.ViewOptions.ShadowColor = skin.ShadowColor;
				ViewService.Palette.OverviewResponsePen.Color = skin.SelectionBorderColor;
				ViewService.Palette.OverviewResponseColor = skin.SelectionBackColor;
				ViewService.Palette.GridColor = skin.GridColor;
				ViewService.Palette.ResizePen.Color = visualStyleService.GetColor(SkinColors.DiagramTable);
				ViewService.Palette.PrimaryResizePen.Color = visualStyleService.GetColor(SkinColors.DiagramPrimaryKey);
				// Chained assignment: skin.BackColor goes to BackgroundFocusPen, ResizeBrush and
				// _backColor, and UpdateVisibility then copies it to the root model.
				_backColor = ViewService.Palette.ResizeBrush.Color = ViewService.Palette.BackgroundFocusPen.Color = skin.BackColor;
				ViewService.Palette.DefaultPen.Color = ViewService.Palette.FocusedPortBrush.Color = ViewService.Palette.CenteredPen.Color = skin.ForeColor;
				ViewService.Palette.FocusPen = new Pen(skin.ForeColor, 1)
				{
					DashStyle = System.Drawing.Drawing2D.DashStyle.Dot,
					LineJoin = System.Drawing.Drawing2D.LineJoin.Bevel,
					DashCap = System.Drawing.Drawing2D.DashCap.Round,
					Alignment = System.Drawing.Drawing2D.PenAlignment.Center
				};
				// This color is fixed and does not follow the theme.
				ViewService.Palette.ButtonFaceColor = Color.FromArgb(40, 100, 230);
				UpdateVisibility(this.ModelService);

				if (_onStyleChanged != null)
					_onStyleChanged(visualStyleService, e);
				// Rebinding makes the existing models rebuild with the new theme; it is skipped
				// when there is no root or the root has no children.
				if (ModelService.RootModel != null && ModelService.RootModel.Children.Count > 0)
				{
					ModelService.RemoveModelBinding();
					ModelService.RestoreModelBinding();
				}
			}
			finally
			{
				ViewService.DrawService.EndUpdate();
			}
		}

		private void OnModelBinded(object sender, EventArgs e)
		{
			ModelService modelService = (ModelService)sender;
			// For example, the first bind with a root applies the style and sets the flag to
			// false, so later binds only refresh the root background.
			if (_autoSelectStyle && modelService.RootModel != null)
			{
				_autoSelectStyle = false;
				OnStyleChanged(ServiceManager.VisualStyle, EventArgs.Empty);
			}
			UpdateVisibility((ModelService) sender);
		}

		private void OnHyperlink(object sender, HyperlinkClickEventArgs e)
		{
			IWindow w = (IWindow)ServiceManager.Windows.FindToolWindow(ToolWindows.Explorer);
			if (w != null) // should never be null
				w.Show();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Reads the private BackColor, which holds the theme color, not the base class BackColor.
		/// </summary>
		private void UpdateVisibility(ModelService modelService)
		{
			IRootModel root = modelService.RootModel;
			if (root != null)
			{
				root.BackgroundColor = BackColor;
				root.BackgroundEnabled = true;
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when style is changed.
		/// </summary>
		public event EventHandler StyleChanged
		{
			add { _onStyleChanged += value; }
			remove { _onStyleChanged -= value; }
		}

		#endregion
	}
}
