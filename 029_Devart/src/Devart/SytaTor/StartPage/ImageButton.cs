/*
 * Button that carries two image sources and a stretch mode as dependency properties, so styles and
 * templates can bind to them; the class only stores these values and draws nothing itself.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace Devart.SytaTor.StartPage
{
	class ImageButton : Button
	{
		public ImageButton()
		{
		}

		public static readonly DependencyProperty ImageNormalProperty = DependencyProperty.Register(
			"ImageNormal", typeof(ImageSource), typeof(ImageButton), new UIPropertyMetadata(null));

		public ImageSource ImageNormal
		{
			get { return (ImageSource)GetValue(ImageNormalProperty); }
			set { SetValue(ImageNormalProperty, value); }
		}

        /// <summary>
        /// Registered like ImageNormal with a null default; nothing in this class switches between
        /// the two images.
        /// </summary>
        public static readonly DependencyProperty ImageHotProperty = DependencyProperty.Register(
			"ImageHot", typeof(ImageSource), typeof(ImageButton), new UIPropertyMetadata(null));

		public ImageSource ImageHot
		{
			get { return (ImageSource)GetValue(ImageHotProperty); }
			set { SetValue(ImageHotProperty, value); }
		}

		/// <summary>
		/// Defaults to default(Stretch), which is Stretch.None.
		/// </summary>
		public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.Register(
			"ImageStretch", typeof(Stretch), typeof(ImageButton), new UIPropertyMetadata(default(Stretch)));

		public Stretch ImageStretch
		{
			get { return (Stretch)GetValue(ImageStretchProperty); }
			set { SetValue(ImageStretchProperty, value); }
		}
	}
}
