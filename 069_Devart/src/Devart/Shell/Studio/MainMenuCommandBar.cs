/*
 * Builds the main menu as a DevExpress Bar docked at the top in the first row and registers it
 * with the bar manager as MainMenu. The bar is multi-line, spans the whole row and cannot be
 * closed, customized or dragged. Later queries cast the stored base member vg back to Bar. Only
 * separators and push buttons can be added, and push buttons become menu controls.
 */
using System;

using DevExpress.XtraBars;

using Devart.Shell;
using Devart.XUtils.OleShow;


namespace Devart.Shell.Studio
{
	internal sealed class MainMenuCommandBar : CommandBarBase
	{
		public MainMenuCommandBar(BarManager barManager, string id, string text, Guid thisId)
			: base(barManager, CommandBarType.MenuBar, id, text, thisId)
		{
			Bar _bar = new Bar();
			_bar.BarName	= id;
			_bar.Text		= text;
			_bar.BarItemHorzIndent	= 7;
			_bar.DockCol	= 0;
			_bar.DockRow	= 0;
			_bar.DockStyle	= BarDockStyle.Top;
			_bar.OptionsBar.AllowQuickCustomization	=false;
			_bar.OptionsBar.DisableClose			=true;
			_bar.OptionsBar.DisableCustomization	=true;
			_bar.OptionsBar.DrawDragBorder			=false;
			_bar.OptionsBar.Hidden					=true;
			_bar.OptionsBar.MultiLine				=true;
			_bar.OptionsBar.UseWholeRow				=true;
			// The bar is added to the manager's Bars before it is assigned as MainMenu.
			barManager.Bars.Add(_bar);
			barManager.MainMenu = _bar;

			vg = _bar;
		}


		public override bool IsBarVisible()
		{
			return ((Bar)vg).Visible;
		}


		public override void SetBarVisible(bool value)
		{
			((Bar)vg).Visible = value;
		}


		public override DevExpress.XtraBars.LinksInfo GetLinksInfo()
		{
			return ((Bar)vg).LinksPersistInfo;
		}


		public override BarItemLinkCollection GetItemLinks()
		{
			return ((Bar)vg).ItemLinks;
		}


		protected override CommandBarControlItem CreateControl(Devart.Shell.ICommand command, CommandBarControlType type, int position)
		{
			CommandBarControlItem control;
			switch(type)
			{
			case CommandBarControlType.Spliter:
				control = new CommandBarButtonControl(this, type, command, position);
				break;
			case CommandBarControlType.PushButton:
				control = new CommandBarMenuControl(this, type, command, position);
				break;
			// Every other type, including Button, is rejected with an ArgumentException naming the
			// type.
			default:
				throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Controls of type '{0}' are not supported.", type.ToString()));
			}
			return control;
		}


		protected override void ClearControls()
		{
			((Bar)vg).ClearLinks();

			vf.MainMenu = null;
		}
	}
}
