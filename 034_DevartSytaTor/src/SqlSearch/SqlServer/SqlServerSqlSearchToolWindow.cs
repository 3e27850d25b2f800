/*
 * Search tool window for the SQL Server provider that shows a logo only under the DataTools shell
 * and hides it when the window is too narrow.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.SytaTor.SqlSearch;
using Devart.SytaTor.Resources;

namespace Devart.SytaTor.SqlSearch.SqlServer
{

	[ToolWindowAttribute(Id = "B40D5583-8019-491C-B9F3-C558019EA512",
		ImageId = 1303, Name = "SqlSearchCaption", Style = ToolWindowStyle.Document, Resource = typeof(CommonServicesSR), Feature = "Search")]
	internal class SqlServerSqlSearchToolWindow: SqlSearchToolWindow
	{
		/// <summary>
		/// Set only in Initialize, so OnSizeChanged skips width checks when no logo was loaded.
		/// </summary>
		private bool logoShowed = false;
		public SqlServerSqlSearchToolWindow()
			: base(SytaTor.Constants.SqlProviderId)
		{
		}

		protected override void Initialize()
		{
			if (ServiceManager.Shell.IdeType == IdeType.DataTools)
			{
				logoBox.BackgroundImage = XamlImage.Load(SytaTor.Resources.Resources.Devart, true);
				logoBox.Height = logoBox.BackgroundImage.Height;
				logoBox.Width = logoBox.BackgroundImage.Width;
				logoBox.BackgroundImageLayout = ImageLayout.Center;
				this.logoBox.Visible = true;
				this.logoShowed = true;
			}

			base.Initialize();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			if (logoShowed)
			{
				int left = tlpLayoutPanel.GetControlFromPosition(0, 0).Right;
				int right = this.toolBar.Size.Width;

				// The window must be wider than the first cell's right edge plus the toolbar
				// width, the logo width and 24: 200+300+100+24=624, so a 600-wide window hides it.
				logoBox.Visible = (left + right + logoBox.Width + 24) < this.Width;
			}
		}
	}
}
