/*
 * Wraps a DevExpress Bar as a toolbar that is docked at the top and starts hidden. Each control it
 * creates is filed under a bar manager category named after the bar's text. SetVisible raises
 * updatingVisibility while it changes the native bar, so OnBarVisibleChanged ignores that change.
 * Other visibility changes raised by the bar are copied into the VisibleBars lists of the
 * manager's command bar entries and into the vd state. Control types map to either sub-controls or
 * button controls.
 */
using System;
using System.ComponentModel;

using DevExpress.XtraBars;

using Devart.XUtils;
using Devart.XUtils.OleShow;
using Devart.Shell;

namespace Devart.Shell.Studio
{
	internal sealed class DockableCommandBar : CommandBarBase
	{
		private int position;
		private bool loadPosition;
		private Bar bar;
		private BarItemCategory category;
		private bool updatingVisibility;


		public DockableCommandBar(BarManager barManager, string id, string text, int position, Guid thisId, bool loadPosition)
			: base(barManager,Devart.Shell.CommandBarType.ToolBar, id, text, thisId)
		{
			this.position	= position;
			this.loadPosition	= loadPosition;

			// Create Bar
			bar = new Bar(barManager, id);
			bar.Text = text;
			bar.DockStyle = BarDockStyle.Top;
			bar.Visible	= false;
			bar.VisibleChanged += new EventHandler(OnBarVisibleChanged);

			// Create Bar category
			if(barManager.Categories.IndexOf(text)<0)
			{
				// An existing category with the same text is reused, so bars with equal text share
				// one category.
				category = barManager.Categories.Add(text);
			}
			else
			{
				category = barManager.Categories[text];
			}

			// Set Base Member
			vg = bar;
		}


		internal int Position
		{
			get
			{
				return position;
			}
		}


		/// <summary>
		/// Returns the loadPosition flag given to the constructor, not a property of the native
		/// bar.
		/// </summary>
		internal bool IsDockable
		{
			get
			{
				return loadPosition;
			}
		}


		internal Bar NativeBar
		{
			get
			{
				return bar;
			}
		}
		

		private void OnBarVisibleChanged(object sender, EventArgs e)
		{
			if(!updatingVisibility)
			{
				bool found = false;
				CommandBarCollection entries = ((CommandBarManagerService)ServiceManager.CommandBars).f();

				// Hiding removes this bar from the VisibleBars list of every entry that holds it.
				if(!bar.Visible)
				{
					this.vd = Visibility.Hidden;
					foreach(CommandBarEntry entry in entries)
					{
						found = false;
						for(int i = 0; i < entry.VisibleBars.Count; i++)
						{
							// Casting to object compares references, so no overloaded equality
							// operator can match another bar.
							if((object)entry.VisibleBars[i] == (object)this)
							{
								found = true;
								break;
							}
						}

						if(found)
						{
							entry.VisibleBars.Remove(this);
						}
					}
				}
				else
				{
					// Showing adds this bar to VisibleBars of only the first entry whose
					// CommandBars contains it; if no entry contains it, vd ends as Undefined
					// rather than Visible.
					foreach(CommandBarEntry entry in entries)
					{
						found = false;
						for(int i = 0; i < entry.CommandBars.Count; i++)
						{
							if((object)entry.CommandBars[i] == (object)this)
							{
								found = true;
								entry.VisibleBars.Add(this);
								break;
							}
						}

						if(found)
						{
							break;
						}
					}

					if(found)
					{
						this.vd = Visibility.Visible;
						return;
					}

					this.vd = Visibility.Undefined;
				}
			}
		}


		protected override CommandBarControlItem CreateControl(Devart.Shell.ICommand command, CommandBarControlType type, int position)
		{
			CommandBarControlItem control = null;
			switch(type)
			{
			case CommandBarControlType.Custom:
			case CommandBarControlType.DropDownButton:
			case CommandBarControlType.Visible:
				control = new CommandBarSubControl(this, type, command, position);
				break;
			case CommandBarControlType.Button:
			case CommandBarControlType.Spliter:
			case CommandBarControlType.PushButton:
			case CommandBarControlType.ListBox:
				control = new CommandBarButtonControl(this, type, command, position);
				break;
			default:
				// Any type not listed above throws, naming the rejected type in the message.
				throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Controls of type '{0}' are not supported.", type.ToString()));
			}
			// All controls of this bar share its category, including controls created for
			// different commands.
			control.ic.Category	= category;

			return control;
		}


		protected override void ClearControls()
		{
			bar.ClearLinks();
		}


		public override void RemoveControls()
		{
			// Iterates from the last link down, so the indices still to visit stay valid even if
			// destroying a control removes its link.
			for (int i = bar.ItemLinks.Count - 1; i >= 0; i--)
			{
				InternalDestroyControl(bar.ItemLinks[i].Item.Tag as CommandBarControlItem);
			}
		}


		public override string GetName()
		{
			return bar.BarName;
		}


		public override string GetText()
		{
			return bar.Text;
		}


		public override bool IsVisible()
		{
			return bar.Visible;
		}


		public override void SetVisible(bool value)
		{
			// Skips the assignment when nothing would change, so no VisibleChanged event is
			// raised.
			if(bar.Visible != value)
			{
				// The flag stops OnBarVisibleChanged from updating the entry lists during this
				// programmatic change; finally clears it even if setting Visible throws.
				updatingVisibility = true;
				try
				{
					bar.Visible = value;
				}
				finally
				{
					updatingVisibility = false;
				}
			}
		}


		public override DevExpress.XtraBars.LinksInfo GetLinksInfo()
		{
			return bar.LinksPersistInfo;
		}


		public override BarItemLinkCollection GetItemLinks()
		{
			return bar.ItemLinks;
		}
	}
}
