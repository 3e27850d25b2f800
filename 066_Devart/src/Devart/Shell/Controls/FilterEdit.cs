/*
 * A search box editor whose settings, buttons and filter event live in FilterEditRepositoryItem,
 * while FilterEdit is the control that forwards ApplyFilter, ShowCount and UpdateFilter to those
 * Properties. Typing changes EditValue, and the buffered change event calls UpdateFilter, which
 * raises ApplyFilter with the current text and then shows the counts the handlers filled in. The
 * clear button or Escape empties the text, which runs the same path again. EditorsUtils walks a
 * control tree to hand editors a bar manager and put images on their standard context menu items.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using Devart.Shell;
using Devart.Shell.Wizards;

namespace Devart.Shell.Controls
{
    [UserRepositoryItem("Register")]
    public class FilterEditRepositoryItem : RepositoryItemButtonEdit
    {
        /// <summary>
        /// Registers the "FilterEdit" editor type before the first instance exists; FilterEdit's
        /// static constructor also calls Register.
        /// </summary>
        static FilterEditRepositoryItem()
        {
            Register();
        }

        /// <summary>
        /// Right-side close button with Escape as its shortcut; RaiseButtonClick clears the text
        /// when it is pressed.
        /// </summary>
        private EditorButton deleteButton = new EditorButton(ButtonPredefines.Close) { IsLeft = false, ToolTip = ControlsSR.ClearFilter, Shortcut = new KeyShortcut(Keys.Escape), IsDefaultButton = true };
        /// <summary>
        /// Starts disabled and hidden, so it only displays a caption; UpdateFilter decides when it
        /// is visible.
        /// </summary>
        private EditorButton countButton = new EditorButton(ButtonPredefines.Glyph) { IsLeft = false, Enabled = false, IsDefaultButton = true, Visible = false };

        public FilterEditRepositoryItem()
            : base()
        {
            BeginInit();
            // Buffered firing with the 600 ms delay makes EditValueChanged wait for a pause in
            // typing, so ApplyFilter does not run on every keystroke.
            EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered;
            RepositoryItem.EditValueChangedFiringDelay = 600;
            this.EditValueChanged += OnEditValueChanged;
            this.NullValuePrompt = ControlsSR.Search;
            this.NullValuePromptShowForEmptyValue = true;
            Buttons.Add(CountButton);
            Buttons.Add(DeleteButton);
            EndInit();
        }

        public const bool DefaultCountVisibility = false;
        private bool fCount = FilterEditRepositoryItem.DefaultCountVisibility;
        [DefaultValue(FilterEditRepositoryItem.DefaultCountVisibility)]
        [Browsable(true)]
        public bool ShowCount
        {
            get { return fCount; }
            set { fCount = value; }
        }

        public override string EditorTypeName
        {
            get { return "FilterEdit"; }
        }

        public EditorButton DeleteButton
        {
            get { return deleteButton; }
            private set { deleteButton = value; }
        }

        public EditorButton CountButton
        {
            get { return countButton; }
            private set { countButton = value; }
        }

        /// <summary>
        /// Reads and writes the owning editor's EditValue, so it needs an OwnerEdit; a null value
        /// reads as an empty string.
        /// </summary>
        private string Text
        {
            get { return Convert.ToString(OwnerEdit.EditValue); }
            set { OwnerEdit.EditValue = value; }
        }

        public static void Register()
        {
            EditorRegistrationInfo.Default.Editors.Add(
                new EditorClassInfo("FilterEdit", typeof(FilterEdit),
                typeof(FilterEditRepositoryItem), typeof(ButtonEditViewInfo),
                new ButtonEditPainter(), true, null));
        }

        /// <summary>
        /// Handlers get the text and fill FilteredCount and TotalCount on the same args object,
        /// which the caption then reads. For example, with ShowCount true the button shows for
        /// "abc" and hides for an empty text.
        /// </summary>
        public void UpdateFilter()
        {
            ApplyFilterEventArgs e = new ApplyFilterEventArgs(Text);
            if (ApplyFilter != null)
                ApplyFilter(this, e);

            CountButton.Visible = ShowCount && !string.IsNullOrEmpty(Text);
            CountButton.Caption = string.Format(GlossaryRes.QuantitiesOf, e.FilteredCount, e.TotalCount);
        }

        /// <summary>
        /// The base call runs first so subscribers see every click; clearing the text then changes
        /// EditValue, which filters again through the buffered event.
        /// </summary>
        protected override void RaiseButtonClick(ButtonPressedEventArgs e)
        {
            base.RaiseButtonClick(e);
            if (e.Button == DeleteButton)
            {
                Text = string.Empty;
            }
        }

        public event EventHandler<ApplyFilterEventArgs> ApplyFilter;
        private void OnEditValueChanged(object sender, EventArgs e)
        {
            UpdateFilter();
        }
    }

    public class FilterEdit : ButtonEdit
    {
        static FilterEdit()
        {
            FilterEditRepositoryItem.Register();
        }

        /// <summary>
        /// Subscriptions are stored on Properties because the repository item is the one that
        /// raises the event.
        /// </summary>
        public event EventHandler<ApplyFilterEventArgs> ApplyFilter
        {
            add { Properties.ApplyFilter += value; }
            remove { Properties.ApplyFilter -= value; }
        }

        [DefaultValue(FilterEditRepositoryItem.DefaultCountVisibility)]
        [Browsable(true)]
        public bool ShowCount
        {
            get { return Properties.ShowCount; }
            set { Properties.ShowCount = value; }
        }

        public override string EditorTypeName
        {
            get { return "FilterEdit"; }
        }

        /// <summary>
        /// Content visibility makes the designer serialize the members of the repository item
        /// instead of replacing the object.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new FilterEditRepositoryItem Properties
        {
            get { return (FilterEditRepositoryItem)base.Properties; }
        }

        public void UpdateFilter()
        {
            Properties.UpdateFilter();
        }
    }

    public static class EditorsUtils
    {
        /// <summary>
        /// An editor that supports menus gets the manager and menu images and is not searched
        /// further; any other control is searched recursively.
        /// </summary>
        public static void FixPopupMenuImages(BarManager barManager, Control parent)
        {
            foreach (Control ctrl in parent.Controls)
            {
                IDXMenuSupport menuSupport = ctrl as IDXMenuSupport;
                BaseEdit baseEdit = menuSupport as BaseEdit;

                if (menuSupport != null && baseEdit != null)
                {
                    baseEdit.MenuManager = barManager;
                    FixMenuImages(menuSupport);
                    continue;
                }

                FixPopupMenuImages(barManager, ctrl);
            }
        }

        /// <summary>
        /// Picks each item's image by the StringId stored in its Tag; items with other ids keep
        /// their image.
        /// </summary>
        public static void FixMenuImages(IDXMenuSupport menuSupport)
        {
            foreach (DXMenuItem item in ((DXSubMenuItem)menuSupport.Menu).Items)
            {
                switch ((StringId)item.Tag)
                {
                    case StringId.TextEditMenuCut:
                        item.Image = ServiceManager.Images.GetImage(9);
                        break;
                    case StringId.TextEditMenuCopy:
                        item.Image = ServiceManager.Images.GetImage(5);
                        break;
                    case StringId.TextEditMenuPaste:
                        item.Image = ServiceManager.Images.GetImage(6);
                        break;
                    case StringId.TextEditMenuDelete:
                        item.Image = ServiceManager.Images.GetImage(7);
                        break;
                    case StringId.TextEditMenuSelectAll:
                        item.Image = ServiceManager.Images.GetImage(44);
                        break;
                }
            }
        }

    }
}
