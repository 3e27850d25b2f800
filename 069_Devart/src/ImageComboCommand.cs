/*
 * Command bar combo box whose entries carry images. CreateEditor builds the image combo editor and
 * stores it in myComboBoxItem, and RefreshItems reads that field, so the editor must be created
 * before any refresh. Wrapped entries are ImageComboBoxItem objects whose Value holds the source
 * list item, and UnwrapItem hands that value back. During a refresh, the editor's image list is
 * kept in step with the command's. When the command has a selected image item, the list is rebuilt
 * to hold just that item, and only when it differs from the current edit value. Otherwise the base
 * refresh runs.
 */
using Devart.Shell;
using Devart.Shell.Studio.Services.CommandBars;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.Windows.Forms.XtraEditors.Repository;

internal sealed class ImageComboCommand : BaseListCommandRepositoryItem
{
    private DRepositoryItemImageComboBoxEdit myComboBoxItem;

    public ImageComboCommand(ICommandBar bar, ICommand command, int imageIndex) 
        : base(bar, CommandBarControlType.ImageComboBox, command, imageIndex) { }

    protected override void WrapItem(object item)
    {
        IListCommandImageItem listCommandImageItem = item as IListCommandImageItem;     //EA9.8.0: new object must be created based  on predefined. Otherwise it may be wrong image index
        if (listCommandImageItem != null)
            item = new ImageComboBoxItem(listCommandImageItem.Text, listCommandImageItem, listCommandImageItem.ImageIndex);

        base.WrapItem(item);
    }

    protected override object UnwrapItem(object item)
    {
        return item is ImageComboBoxItem ? ((ImageComboBoxItem) item).Value : base.UnwrapItem(item);
    }

    protected override void RefreshItems()
    {
        if (IsUpdateDisabled())
            return;

        IImageListCommand cmdWithImages = Command as IImageListCommand;
        // The Images references are compared. A command without an image list yields null, which
        // also clears the editor's images.
        if (cmdWithImages != null && cmdWithImages.ImageList?.Images != myComboBoxItem.SmallImages) //EA3.0.2: only set when it differs
            myComboBoxItem.SmallImages = cmdWithImages.ImageList?.Images;

        IListCommandImageItem selItem = ((IListCommand)Command).SelectedItem as IListCommandImageItem;
        if (selItem != null)
        {
            IListCommandImageItem currentItem = GetUIControl().EditValue as IListCommandImageItem;
            if (IsItemChanged(currentItem, selItem))
            {
                // After this step the dropdown holds only the selected item.
                myComboBoxItem.Items.Clear();
                WrapItem(selItem);

                // The raw list item becomes the edit value, and this is what IsItemChanged reads
                // back on the next refresh.
                GetUIControl().EditValue = selItem;
            }
        }
        else
            base.RefreshItems();
    }

    protected override object CreateItem(object value)
    {
        IListCommandImageItem item = value as IListCommandImageItem;      //EA3.0.2: added support for custom images
        if (item != null)
        {
            // Unlike WrapItem, this wrapper gets no Value, only the text and the image index.
            return new ImageComboBoxItem(item.Text, item.ImageIndex);
        }
        else
        {
            // Any other value is shown by its ToString text and takes the default image index.
            return new ImageComboBoxItem(value.ToString());     // EA3.0.2: diag. added string() cast. Otherwise Objects are not supported
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "<Pending>")]
    protected override RepositoryItemComboBox CreateEditor(CommandBarControlType type)
    {
        myComboBoxItem = new DRepositoryItemImageComboBoxEdit
        {
            AutoComplete = true
        };

        return myComboBoxItem;
    }

    private bool IsItemChanged(IListCommandImageItem current, IListCommandImageItem selected)
    {
        // For example, a null current value returns true. If the current and selected items are
        // both "Orders" with image 3, it returns false and the list is not rebuilt.
        return current == null || current.ImageIndex != selected.ImageIndex || current.Text != selected.Text;
    }
}
