/*
 * Hosts the command-line settings editor. It loads its XAML and resource dictionaries from this
 * assembly, paints itself from the current skin and visual style, and fills three template
 * selectors that pick a DataTemplate by view-model type. The constructor's order matters: each
 * resource dictionary is merged before its templates are looked up by key, and each selector is
 * assigned before the BindindTemplate... calls add entries to it. Style colours are applied again
 * whenever the style service reports a change. A small help image is merged in last under three
 * resource keys.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using DevExpress.Xpf.Editors;
using System.Windows.Controls.Primitives;
using Devart.Shell;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;
using Devart.SytaTor.UI.CommadLineSettingsEditor.TemplateSelectors;
using System.Windows.Media;
using Devart.Shell.Common;
using TemplateSelectorBase = Devart.SytaTor.UI.CommadLineSettingsEditor.TemplateSelectors.CmdAttributeValueTemplateSelector;
using CmdAttributeTemplateSelector = Devart.SytaTor.UI.CommadLineSettingsEditor.TemplateSelectors.CmdAttributeTemplateSelector;
using DevExpress.Utils;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor.View
{
	public partial class CmdSettingsEditorView : UserControl
	{
		/// <summary>
		/// These are registered with no metadata, so each defaults to null and has no change
		/// callback; the constructor fills the three selector properties.
		/// </summary>
		public static readonly DependencyProperty AttributeTemplateSelectorProperty =
			DependencyProperty.Register("AttributeTemplateSelector", typeof(CmdAttributeTemplateSelector), typeof(CmdSettingsEditorView));
		
		public static readonly DependencyProperty AttributeValueTemplateSelectorProperty =
			DependencyProperty.Register("AttributeValueTemplateSelector", typeof(TemplateSelectorBase), typeof(CmdSettingsEditorView));
		public static readonly DependencyProperty AttributeCheckEditTemplateSelectorProperty =
			DependencyProperty.Register("AttributeCheckEditTemplateSelector", typeof(CheckEditTemplateSelector), typeof(CmdSettingsEditorView));
		public static readonly DependencyProperty DevexpressBorderBrushProperty =
			DependencyProperty.Register("DevexpressBorderBrush", typeof(SolidColorBrush), typeof(CmdSettingsEditorView));

		public CmdSettingsEditorView()
		{
			// Marking content as loaded makes the standard generated InitializeComponent skip its
			// own load. The XAML is then loaded once, through the explicit component URI built
			// below from the assembly's file name.
			_contentLoaded = true;
			string asmPath = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);

			// For an assembly file Foo.dll the URI is
			// /Foo;component/CommadLineSettingsEditor/Views/CmdSettingsEditorView.xaml.
			Uri resourceLocater = new Uri(string.Format("/{0};component/{1}", asmPath, @"CommadLineSettingsEditor/Views/CmdSettingsEditorView.xaml"), UriKind.Relative);
			Application.LoadComponent(this, resourceLocater);
			InitializeComponent();

			IVisualStyleService styleService = ServiceManager.TryGetService<IVisualStyleService>();
			if (styleService != null)
			{
				// Subscribing and then calling the handler once applies the current colours now
				// and again on every later style change; without a service, the border and
				// foreground keep their defaults.
				styleService.StyleChanged += styleService_StyleChanged;
				styleService_StyleChanged(styleService, EventArgs.Empty);
			}

			var color = DevExpress.Skins.CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default).Colors[DevExpress.Skins.CommonColors.Control];
			// The System.Drawing colour channels are copied one by one into a WPF Color, because
			// the two types don't convert directly.
			this.Background = new SolidColorBrush(new Color { A = color.A, B = color.B, G = color.G, R = color.R });


			// This dictionary must be merged before the template lookups that follow.
			// Resources[key] searches the merged dictionaries, and an unknown key yields a null
			// template.
			LoadResourceDictionary(@"CommadLineSettingsEditor/Views/CmdAttributeResource.xaml");
			AttributeTemplateSelector = new CmdAttributeTemplateSelector();
			BindindTemplateWithAttributeViewModel(typeof(CmdCompositeAttributeViewModel), "MultipleOptionEditorDataTemplate");
			BindindTemplateWithAttributeViewModel(typeof(CmdAttributeViewModel), "SingleOptionEditorDataTemplate");

			LoadResourceDictionary(@"CommadLineSettingsEditor/Views/CmdAttributeValueResource.xaml");
			AttributeValueTemplateSelector = new TemplateSelectorBase();
			BindindTemplateWithAttributeValueViewModel(typeof(CmdAttributeAuthenticationValueViewModel), "AttributeAuthenticationValueDataTemplate");
			BindindTemplateWithAttributeValueViewModel(typeof(CmdAttributeEnumerableValueViewModel), "AttributeEnumerableValueDataTemplate");
			BindindTemplateWithAttributeValueViewModel(typeof(CmdAttributeDialogValueViewModel), "AttributeDialogValueDataTemplate");
			BindindTemplateWithAttributeValueViewModel(typeof(CmdAttributeValueViewModel), "AttributeValueDataTemplate");
			BindindTemplateWithAttributeValueViewModel(typeof(CmdBoolAttributeValueViewModel), "AttributeBoolValueDataTemplate");

			// These keys are looked up across every dictionary merged so far.
			AttributeCheckEditTemplateSelector = new CheckEditTemplateSelector()
			{
				OptionalTemplate = (DataTemplate)Resources["CheckEditItemDataTemplate"],
				NoOptionalTemplate = (DataTemplate)Resources["NoCheckEditItemDataTemplate"],
			};

			// The help image is loaded at 12 by 12 and turned into a frozen BitmapSource. It is
			// then offered in colour, in grey (converted to Gray32Float) and as an ImageBrush over
			// the colour image.
			var src = ApplyImageEffects(
				XamlImage.Load(
					ServiceManager.Images.GetXaml(22, SkinColors.Default),
					12, 12, true));

			var grayBrush = new FormatConvertedBitmap(src, System.Windows.Media.PixelFormats.Gray32Float, null, 0);
			var opa = new ImageBrush(src);

			var helpResources = new ResourceDictionary()
			{
				{ "HelpImage", src },
				{ "HelpImageMonochrome", grayBrush },
				{ "HelpImageMonochromeOpacityMask", opa },
			};

			this.Resources.MergedDictionaries.Add(helpResources);
		}

		void styleService_StyleChanged(object sender, EventArgs e)
		{
			// The handler relies on sender being the style service; it is subscribed only to that
			// service's event.
			var brush = ((IVisualStyleService)sender).GetColor(SkinColors.FrameBorder);
			this.BorderBrush = new SolidColorBrush(new Color { A = brush.A, B = brush.B, G = brush.G, R = brush.R });
			var foreg = ((IVisualStyleService)sender).GetColor(SkinColors.WindowFont);
			this.Foreground = new SolidColorBrush(new Color { A = foreg.A, B = foreg.B, G = foreg.G, R = foreg.R });
		}

		public SolidColorBrush DevexpressBorderBrush
		{
			get
			{
				return (SolidColorBrush)GetValue(DevexpressBorderBrushProperty);
			}
			set { SetValue(DevexpressBorderBrushProperty, value); }
		}
		/// <summary>
		/// Gets or sets the default CmdAttributeValueTemplateSelector
		/// </summary>
		public CmdAttributeValueTemplateSelector AttributeValueTemplateSelector
		{
			get
			{
				return (CmdAttributeValueTemplateSelector)GetValue(AttributeValueTemplateSelectorProperty);
			}
			set { SetValue(AttributeValueTemplateSelectorProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets the default CmdAttributeTemplateSelector
		/// </summary>
		public CmdAttributeTemplateSelector AttributeTemplateSelector
		{
			get
			{
				return (CmdAttributeTemplateSelector)GetValue(AttributeTemplateSelectorProperty);
			}
			set { SetValue(AttributeTemplateSelectorProperty, value); }
		}
		/// <summary>
		/// Gets or sets the default CheckEditTemplateSelector
		/// </summary>
		public CheckEditTemplateSelector AttributeCheckEditTemplateSelector
		{
			get
			{
				return (CheckEditTemplateSelector)GetValue(AttributeCheckEditTemplateSelectorProperty);
			}
			set { SetValue(AttributeCheckEditTemplateSelectorProperty, value); }
		}

		internal void LoadResourceDictionary(string path)
		{
			string asmPath = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
			string uri = string.Format("pack://application:,,,/{0};component/{1}", asmPath, path);
			ResourceDictionary resources = new ResourceDictionary { Source = new System.Uri(uri) };
			this.Resources.MergedDictionaries.Add(resources);
		}
		/// <summary>
		/// Maps a value view-model type to the template stored under templateKey.
		/// AttributeValueTemplateSelector must already be set and the key's dictionary merged;
		/// otherwise the selector is null or the template is null.
		/// </summary>
		public void BindindTemplateWithAttributeValueViewModel(Type type, string templateKey)
		{
			this.AttributeValueTemplateSelector.AddConverter(type, (DataTemplate)this.Resources[templateKey]);
		}
		/// <summary>
		/// Same mapping for row view-model types; AttributeTemplateSelector must be assigned first.
		/// </summary>
		public void BindindTemplateWithAttributeViewModel(Type type, string templateKey)
		{
			this.AttributeTemplateSelector.AddTamplate(type, (DataTemplate)this.Resources[templateKey]);
		}

		/// <summary>
		/// Takes ownership of image and disposes it, so callers must not use it afterwards. The
		/// pixels pass through a GDI bitmap handle, which the finally block deletes even if
		/// creating the BitmapSource throws. Freezing the result makes it read-only and usable from
		/// other threads.
		/// </summary>
		static BitmapSource ApplyImageEffects(System.Drawing.Image image)
		{
			using (image)
			using (System.Drawing.Bitmap src = new System.Drawing.Bitmap(image))
			{
				IntPtr hBitmap = src.GetHbitmap();
				BitmapSource bs;
				try
				{
					bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
						hBitmap,
						IntPtr.Zero, Int32Rect.Empty,
						BitmapSizeOptions.FromEmptyOptions());
				}
				finally
				{
					DeleteObject(hBitmap);
				}
				bs.Freeze();


				return bs;
			}
		}

		/// <summary>
		/// Releases the GDI handle made by GetHbitmap; the garbage collector does not free it.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32.dll")]
		private static extern bool DeleteObject(IntPtr hObject);
	}
}
