/*
 * Specializes the combo command bar control to show images next to entries. List items are wrapped
 * in ImageComboBoxItem objects, and the image list is taken from an IImageListCommand. When the
 * selected item carries an image, the editor holds only that item until the list is filled on
 * drop-down. The drop-down width is widened for entries that have an image.
 */
using System.Drawing;

using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Studio;
using Devart.Shell.Studio.Services.CommandBars;

using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace C8g0
{
	internal sealed class ImageComboBoxCommandBarControl:ComboBoxCommandBarControl
	{
		private RepositoryItemImageComboBox imageRepositoryItem;

		public ImageComboBoxCommandBarControl(ICommandBar commandBar, ICommand command, int index) : base(commandBar, (CommandBarControlType)9, command, index)
		{
		}

		protected override void AddItem(object item)
		{
			IListCommandImageItem listCommandImageItem = item as IListCommandImageItem;
			// The wrapper keeps the original command item as its value, so GetItemValue can return
			// that item to the command when the user makes a selection.
			item = ((listCommandImageItem != null) ? new ImageComboBoxItem(listCommandImageItem.Text, listCommandImageItem, listCommandImageItem.ImageIndex) : item);
			base.AddItem(item);
		}

		protected override object GetItemValue(object item)
		{
			ImageComboBoxItem imageComboBoxItem = item as ImageComboBoxItem;
			bool flag = imageComboBoxItem != null;
			object result;
			if (flag)
			{
				result = imageComboBoxItem.Value;
			}
			else
			{
				result = base.GetItemValue(item);
			}
			return result;
		}

		protected override void UpdateSelection()
		{
			bool flag = this.IsLoading;
			if (!flag)
			{
				IImageListCommand imageListCommand = base.Command as IImageListCommand;
				bool flag2 = imageListCommand != null;
				if (flag2)
				{
					// The editor's image list is replaced only when the command exposes a
					// different collection.
					bool flag3 = imageListCommand.ImageList?.Images != this.imageRepositoryItem.SmallImages;
					if (flag3)
					{
						this.imageRepositoryItem.SmallImages = imageListCommand.ImageList?.Images;
					}
				}
				IListCommandImageItem listCommandImageItem = ((IListCommand)base.Command).SelectedItem as IListCommandImageItem;
				bool flag4 = listCommandImageItem != null;
				if (flag4)
				{
					// The single-entry list is rebuilt only when the image index or text differs
					// from the current edit value, or when there is no current image item.
					bool flag5 = this.IsSelectionChanged(this.EditItem.EditValue as IListCommandImageItem, listCommandImageItem);
					if (flag5)
					{
						this.imageRepositoryItem.Items.Clear();
						this.AddItem(listCommandImageItem);
						this.EditItem.EditValue = listCommandImageItem;
					}
				}
				else
				{
					base.UpdateSelection();
				}
			}
		}

		protected override object CreateListItem(object item)
		{
			IListCommandImageItem listCommandImageItem = item as IListCommandImageItem;
			object result;
			if (listCommandImageItem != null)
			{
				result = new ImageComboBoxItem(listCommandImageItem.Text, listCommandImageItem.ImageIndex);
			}
			else
			{
				result = new ImageComboBoxItem(item.ToString());
			}
			return result;
		}

		protected override RepositoryItemComboBox CreateRepositoryItem(CommandBarControlType type)
		{
			this.imageRepositoryItem = new RepositoryItemImageComboBoxEx
			{
				AutoComplete = true
			};
			return this.imageRepositoryItem;
		}

		private bool IsSelectionChanged(IListCommandImageItem current, IListCommandImageItem selected)
		{
			return current == null || current.ImageIndex != selected.ImageIndex || current.Text != selected.Text;
		}

		protected override int MeasureItemWidth(object item, Graphics graphics, int minWidth)
		{
			int val = base.MeasureItemWidth(item, graphics, minWidth);
			bool flag = ((ImageComboBoxItem)item).ImageIndex >= 0;
			if (flag)
			{
				// Adds a DPI-scaled 20 pixels for the image shown before the text.
				val += Devart.Shell.Common.Utils.WinUtils.Scale(20);
			}
			return val;
		}
	}
}
