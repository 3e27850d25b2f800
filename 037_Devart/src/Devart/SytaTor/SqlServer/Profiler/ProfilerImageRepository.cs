using System;
using System.Drawing;
using DevExpress.Utils;
using Devart.Shell;


namespace Devart.SytaTor.SqlServer.Profiler
{
	/// <summary>
	/// Preloads 83 profiler images of 48×48 pixels, with image ids 10200 through 10282, into an
	/// ImageCollection. Callers look images up by those ids; GetImageIndex subtracts the base id,
	/// so id 10205 maps to collection index 5.
	/// </summary>
	internal class ProfilerImageRepository : IDisposable
	{
		#region Constructor

		public ProfilerImageRepository()
		{
			Initialize();
		}

		#endregion

		#region Private properties

		private ImageCollection Images
		{
			get;
			set;
		}

		#endregion

		#region Private methods

		protected virtual void Initialize()
		{
			Images = new ImageCollection();
			Images.ImageSize = new Size(48, 48);

			for (int i = 0; i < 83; i++)
			{
				// Images are tinted with the MdiClient fill colour; images requested with the same
				// id keep their collection position because they are added in id order.
				Images.AddImage(ServiceManager.Images.GetImage(10200 + i, 48, 48, Shell.SkinColors.MdiClient_FillPaint));
			}
		}

		#endregion

		#region Internal methods

		public Image GetImage(int imageIndex)
		{
			return Images.Images[GetImageIndex(imageIndex)];
		}

		public int GetImageIndex(int imageIndex)
		{
			return imageIndex - 10200;
		}

		public void Dispose()
		{
			if (Images != null)
			{
				// Images is set to null after disposal, so a second Dispose call does nothing.
				Images.Dispose();
				Images = null;
			}
		}
		#endregion
	}
}
