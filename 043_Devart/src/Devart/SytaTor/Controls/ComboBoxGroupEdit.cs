using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Controls;
using Devart.Windows.Forms.XtraEditors.Accessibility;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace Devart.SytaTor.Controls
{
	/// <summary>
	/// Combo box whose drop-down mixes bold, unselectable group headings (ComboBoxGroupItem) with
	/// ordinary items. Mouse, keyboard and wheel handling all step over the headings.
	/// </summary>
	public class ComboBoxGroupEdit : RefreshableComboBoxWithActiveItem
	{
		/// <summary>
		/// Registers this editor with its own repository item type, so the designer and Properties
		/// create RepositoryItemComboBoxGroupEdit.
		/// </summary>
		public static EditorClassInfo GroupComboBoxClassInfo = new EditorClassInfo("ComboBoxGroupEdit", typeof(ComboBoxGroupEdit), typeof(RepositoryItemComboBoxGroupEdit), typeof(ImageComboBoxEditViewInfoEx), new ImageComboBoxEditPainter(), false, EditImageIndexes.ImageComboBoxEdit, typeof(DComboBoxEditAccessible));

        protected override EditorClassInfo EditorClassInfo => GroupComboBoxClassInfo;

		[DefaultValue(null)]
		public Func<bool, Dictionary<string, ICollection>> GroupedObjectsGetter
		{
			get
			{
				return ((RepositoryItemComboBoxGroupEdit)base.Properties).GroupedObjectsGetter;
			}
			set
			{
				((RepositoryItemComboBoxGroupEdit)base.Properties).GroupedObjectsGetter = value;
			}
		}

		/// <summary>
		/// Drop-down list that draws the headings itself and stops them from being picked.
		/// </summary>
		private class GroupPopupListBoxForm : PopupListBoxForm
		{
			public GroupPopupListBoxForm(ComboBoxEdit c)
				: base(c)
			{
				((BaseListBoxControl)ListBox).DrawItem += new ListBoxDrawItemEventHandler(ListBox_DrawItem);
				((Control)ListBox).MouseUp += new MouseEventHandler(ListBox_MouseUp);
			}

			/// <summary>
			/// Marking a release on a heading as handled keeps the click from selecting it and
			/// closing the popup.
			/// </summary>
			private void ListBox_MouseUp(object c, MouseEventArgs e)
			{
				if (((BaseListBoxControl)ListBox).GetItem(((BaseListBoxControl)ListBox).IndexFromPoint(e.Location)) is ComboBoxGroupItem)
				{
					DXMouseEventArgs.GetMouseArgs(e).Handled = true;
				}
			}

			private void ListBox_DrawItem(object c, ListBoxDrawItemEventArgs e)
			{
				if (e.Item is ComboBoxGroupItem)
				{
					DrawGroupItem(e);
				}
				else
				{
					DrawRegularItem(e);
				}
                // Both branches draw the item completely, so default painting is suppressed.
                e.Handled = true;
            }

            private void DrawGroupItem(ListBoxDrawItemEventArgs c)
			{
				Color skinHyperlinkTextColor = EditorsSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default)
					.Colors[EditorsSkins.SkinHyperlinkTextColor];
				// Headings use the item font in bold with the skin's hyperlink color, to stand
				// apart from the indented items below them.
				using (Font font = new Font(c.Appearance.Font, FontStyle.Bold))
				using (SolidBrush brush = new SolidBrush(skinHyperlinkTextColor))
                    c.Cache.DrawString(((ComboBoxGroupItem)(object)c.Item).ItemCaption, font,
                        brush, c.Bounds, c.Appearance.GetStringFormat());
                c.Handled = true;
			}

			private void DrawRegularItem(ListBoxDrawItemEventArgs c)
			{
				Rectangle bounds = c.Bounds;
				// Regular items are shifted right by one font height, so they appear indented
				// under their heading.
				bounds.Offset(c.Appearance.Font.Height, 0);
				if ((c.State & DrawItemState.Selected) != 0)
				{
					c.Cache.FillRectangle(c.Appearance.BackColor, bounds);
				}
				using (SolidBrush brush = new SolidBrush(c.Appearance.ForeColor))
                    c.Cache.DrawString(c.Item.ToString(), c.Appearance.Font, brush, bounds, c.Appearance.GetStringFormat());
                c.Handled = true;
			}

			/// <summary>
			/// Arrow keys, Home and PageUp are adjusted when they would land on a heading. Up/Down
			/// move twice as far, stepping over the heading. A heading at index 0 sends selection
			/// to index 1. For example, going Down from 2 onto a heading at 3 selects 4. Other keys
			/// use the base behavior only.
			/// </summary>
			public override void ProcessKeyDown(KeyEventArgs c)
			{
				int num = 0;
				if (c.KeyCode == Keys.Up)
				{
					num--;
				}
				else if (c.KeyCode == Keys.Down)
				{
					num++;
				}
				else if (c.KeyCode == Keys.Home || c.KeyCode == Keys.Prior)
				{
					// Makes the target index 0, the first row.
					num -= SelectedItemIndex;
				}
				int num2 = SelectedItemIndex + num;
				if (num2 >= 0 && num2 < base.Properties.Items.Count)
				{
					object obj = base.Properties.Items[num2];
					if (obj != null && obj is ComboBoxGroupItem)
					{
						SelectedItemIndex = ((num2 == 0) ? 1 : (SelectedItemIndex + num * 2));
						c.Handled = true;
					}
				}
				base.ProcessKeyDown(c);
			}
		}

		public ComboBoxGroupEdit()
			: base(string.Empty)
		{
		}

		public ComboBoxGroupEdit(string waitMessage)
			: base(waitMessage)
		{
		}

		protected override PopupBaseForm CreatePopupForm()
		{
			return new GroupPopupListBoxForm(this);
		}

		/// <summary>
		/// Mouse-wheel counterpart of the key handling: a heading at the target index is skipped in
		/// the scroll direction. Index 0 becomes 1.
		/// </summary>
		protected override int GetNewScrollIndex(int delta)
		{
            int c = base.GetNewScrollIndex(delta);
            ImageComboBoxItemCollection items = ((RepositoryItemImageComboBox)base.Properties).Items;
            if (items.Count > c && c >= 0 && (object)items[c] is ComboBoxGroupItem) {
                if (c == 0) {
                    c = 1;
                } else {
                    c += delta;
                }
            }
            return c;
        }
	}
}
