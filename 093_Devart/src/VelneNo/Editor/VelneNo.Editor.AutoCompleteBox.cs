/*
 * Shows an auto-complete list popup attached to an editor and keeps its selection in step with
 * what the user types. Text comes either from the editor line between the start point and the
 * caret or from a detail popup's edit box. That text either filters the list in prefix mode or
 * selects the first item with a matching prefix. A restartable timer delays the description hint
 * beside the selected item until the selection stops changing. Tab, Space and delimiter characters
 * can commit the completion. The hint and detail popups are created lazily and hidden together
 * with the list.
 */
namespace VelneNo.Editor
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using VelneNo.Common;
    using VelneNo.Syntax;

    [DesignTimeVisible(false)]
    [ToolboxItem(false)]
    internal partial class AutoCompleteBox : PopupControlBase, IPopupHost, IAutoCompleteSource, IPositionedControl
    {
        /// <summary>
        /// Row limit used by UpdateHeight; the MaxVisibleItems setter resizes when it changes.
        /// </summary>
        private int maxVisibleItems;
        /// <summary>
        /// Read directly where a popup must not be created as a side effect; the HintPopup and
        /// DetailPopup getters create them on demand.
        /// </summary>
        private SyntaxHintPopup hintPopup;
        /// <summary>
        /// Cleared on deactivation, so the next DetailPopup access builds and wires a fresh popup.
        /// </summary>
        private CompletionDetailPopup detailPopup;
        /// <summary>
        /// Debounces the hint. RefreshList restarts it, and each tick shows the hint once and
        /// stops.
        /// </summary>
        private Timer filterTimer;
        /// <summary>
        /// Sorting is applied in SetItems only when a list has more than one item.
        /// </summary>
        private bool sortItems;

        public AutoCompleteBox(EditorControl owner)
            : base(owner)
        {
            maxVisibleItems = PopupDefaults.MaxItemCount;
            sortItems = true;
            this.Options = this.Options & ~ControlFlags.Sizeable;
            this.AutoResize = true;
            this.UpdateHeight();
            AutoCompleteListBox listBox = this.ListControl;
            // Delegate.Combine keeps any handler already attached, so layout changes also resize
            // this popup.
            listBox.LayoutChangedHandler = (EventHandler)Delegate.Combine(listBox.LayoutChangedHandler, new EventHandler(OnLayoutChanged));
            this.ListControl.TabStop = false;
            this.Font = new Font(PopupDefaults.FontName, PopupDefaults.FontSize);
        }

        /// <summary>
        /// Releases the lazily created timer if it was ever made.
        /// </summary>
        ~AutoCompleteBox()
        {
            if (filterTimer != null)
                filterTimer.Dispose();
        }

        /// <summary>
        /// Compares case-insensitively against the item text cut to the typed length. For example,
        /// "sel" against "SELECT" compares "sel" with "SEL" and matches. "selection" keeps "SELECT"
        /// whole and fails. An out-of-range index, including -1, is never a match.
        /// </summary>
        private bool MatchesItem(string text, int index)
        {
            if (index >= 0 && index < this.ListControl.Items.Count)
            {
                string itemText = ((AutoCompleteItem)this.ListControl.Items[index]).Text;
                itemText = itemText.Substring(0, Math.Min(itemText.Length, text.Length));
                return string.Compare(text, itemText, true) == 0;
            }

            return false;
        }

        /// <summary>
        /// Checks the current selection first, so typing more characters of an already matching
        /// item keeps it selected. Otherwise it takes the first match from the top, or -1.
        /// </summary>
        private int FindItem(string text)
        {
            if (this.MatchesItem(text, this.ListControl.SelectedIndex))
                return this.ListControl.SelectedIndex;
            for (int i = 0; i < this.ListControl.Items.Count; i++)
            {
                if (this.MatchesItem(text, i))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Fits the height to at most maxVisibleItems rows plus the border, never below the
        /// minimum, and leaves the width alone. For example, 25 items with a limit of 8 and
        /// 16-pixel rows give 8*16 plus the border.
        /// </summary>
        private void UpdateHeight()
        {
            if (this.SizeToContent)
                ClientSize = new Size(
                    ClientRectangle.Width,
                    Math.Max(Math.Min(maxVisibleItems, this.ListControl.Items.Count) * this.ListControl.ItemHeight + PopupDefaults.BorderHeight, PopupDefaults.MinHeight));
        }

        /// <summary>
        /// Closes without committing, unlike the completion keys, which pass true. It also drops
        /// the detail popup reference.
        /// </summary>
        protected internal override void OnDeactivate()
        {
            if (Visible)
                ClosePopup(false);
            detailPopup = null;
        }

        /// <summary>
        /// Treats the detail popup, its body, edit box and back button as part of this popup, so
        /// focus moving into them is counted as staying inside.
        /// </summary>
        protected internal override bool ContainsControl(Control control)
        {
            if (!base.ContainsControl(control))
            {
                if (detailPopup != null)
                    return (object)control == detailPopup || (object)control == detailPopup.Body || (object)control == detailPopup.Body.EditBox
                        || (object)control == detailPopup.Body.BackButton;
                return false;
            }

            return true;
        }

        /// <summary>
        /// While the detail popup is visible, base message filtering is skipped entirely.
        /// </summary>
        protected override void FilterMessage(ref Message m)
        {
            if (detailPopup != null && detailPopup.Visible)
                return;
            base.FilterMessage(ref m);
        }

        protected override bool ProcessKeyPreview(ref Message m)
        {
            // These are the Win32 WM_KEYDOWN and WM_SYSKEYDOWN messages; the low 16 bits of wParam
            // carry the virtual key code.
            if (m.Msg == 256 || m.Msg == 260)
            {
                IntPtr wParam = m.WParam;
                Keys keys = (Keys)(wParam.ToInt32() & 65535);
                // Tab or Space commits only when its option flag is set and no modifier other than
                // Shift is held. Returning true then consumes the key.
                if ((keys == Keys.Tab && (this.Options & ControlFlags.CompleteOnTab) != 0
                    || keys == Keys.Space && (this.Options & ControlFlags.CompleteOnSpace) != 0)
                    && (ModifierKeys == Keys.None || ModifierKeys == Keys.Shift))
                {
                    ClosePopup(true);
                    return true;
                }

                // Navigation keys are not handled in preview, so they reach the list control.
                if (Array.IndexOf(this.ListControl.NavigationKeys, keys) >= 0)
                    return false;
            }

            if (this.HandleKeyMessage(ref m))
                return true;
            EditorControl editor = this.OwnerControl;
            // WM_CHAR carries the typed character in wParam.
            if (m.Msg == 258 && editor != null)
            {
                if (ModifierKeys == Keys.None || ModifierKeys == Keys.Shift)
                {
                    IntPtr wParam = m.WParam;
                    char ch = (char)wParam.ToInt32();

                    // A printable delimiter commits the completion, but the character is not
                    // consumed and still goes on to base processing.
                    if ((this.Options & ControlFlags.CompleteOnDelimiter) != 0 && ch >= ' ' && editor.Source.IsDelimiter(ch))
                        ClosePopup(true);

                    // Forwards the typed character to the detail edit box when it is visible but
                    // unfocused, so typing still lands there.
                    if (detailPopup != null && detailPopup.Visible && !detailPopup.Body.EditBox.Focused)
                        WindowMessaging.SendMessage(detailPopup.Body.EditBox.Handle, m.Msg, m.WParam, m.LParam);
                }
            }

            return base.ProcessKeyPreview(ref m);
        }

        /// <summary>
        /// Width is the widest item plus four indents, the image width and one indent when images
        /// are set, and a vertical scroll bar. Height uses VisibleItemCount rows. Both are clamped
        /// to the minimums.
        /// </summary>
        protected override void UpdateSize()
        {
            if (SizeToContent)
            {
                int num = this.ListControl.ItemHeight * Math.Min(this.ListControl.Items.Count, PopupDefaults.VisibleItemCount) + PopupDefaults.BorderHeight;
                int num2 = this.ListControl.MaxItemWidth + PopupDefaults.Indent * 4;
                if (this.ListControl.Images != null)
                    num2 += this.ListControl.Images.ImageSize.Width + PopupDefaults.Indent;
                num2 += WindowMessaging.GetScrollBarWidth(false);
                ClientSize = new Size(Math.Max(num2, PopupDefaults.MinWidth), Math.Max(num, PopupDefaults.MinHeight));
            }
        }

        /// <summary>
        /// Clears the filter, then maps the provider's selected index to its position in the
        /// possibly sorted list. If the item at that position maps back to the same index it is
        /// used directly; otherwise the list is scanned for it. Showing is reset in the finally
        /// block even if showing throws.
        /// </summary>
        protected override void ShowAt(Point position)
        {
            FilterText = string.Empty;
            ListControl.Images = Provider != null && Provider.Images != null ? Provider.Images : Images;
            if (Provider != null && Provider.SelectedIndex >= 0)
            {
                if (this.ListControl.GetOriginalIndex(Provider.SelectedIndex) == Provider.SelectedIndex)
                {
                    this.ListControl.SelectedIndex = Provider.SelectedIndex;
                }
                else
                {
                    for (int i = 0; i < this.ListControl.Items.Count; i++)
                    {
                        if (this.ListControl.GetOriginalIndex(i) == Provider.SelectedIndex)
                        {
                            this.ListControl.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
            else
            {
                this.ListControl.SelectedIndex = -1;
            }

            Showing = true;
            try
            {
                // Positions the detail popup first, since it can shift position.X before the list
                // itself is shown.
                PositionHint(ref position);
                RefreshList();
                base.ShowAt(position);
                if (detailPopup != null && detailPopup.Visible)
                    detailPopup.Focus();
            }
            finally
            {
                Showing = false;
            }
        }

        /// <summary>
        /// Wires selection, wheel and key events on the list control it creates.
        /// </summary>
        protected override Control CreateListControl()
        {
            ListBox listBox = new AutoCompleteListBox();
            listBox.SelectedIndexChanged += new EventHandler(OnSelectionChanged);
            listBox.MouseWheel += new MouseEventHandler(OnListMouseWheel);
            listBox.KeyDown += new KeyEventHandler(OnListKeyDown);
            return listBox;
        }

        protected override void HideAllPopups()
        {
            base.HideAllPopups();
            HideHint();
            HideDetail();
        }

        protected virtual void HideHint()
        {
            if (hintPopup != null)
                hintPopup.Visible = false;
        }

        protected virtual void HideDetail()
        {
            if (detailPopup != null)
                detailPopup.Visible = false;
        }

        /// <summary>
        /// Setting Enabled to false and then true restarts the countdown, so the hint appears only
        /// after HintDelay passes with no further selection change.
        /// </summary>
        protected virtual void RefreshList()
        {
            HideHint();
            FilterTimer.Enabled = false;
            FilterTimer.Enabled = true;
        }

        /// <summary>
        /// Acts only when the provider has a non-empty Path. It fills the detail popup, clears its
        /// edit text and moves position.X to line up with the edit box. It returns true so the
        /// caller moves the list; otherwise the detail is hidden.
        /// </summary>
        protected virtual bool ShowDetailAt(ref Point position)
        {
            if (Provider != null && Provider.Path != null && Provider.Path != string.Empty)
            {
                CompletionDetailPopup detail = DetailPopup;
                detail.Provider = Provider;
                detail.PathText = Provider.Path;
                detail.PathImageIndex = Provider.PathImageIndex;
                detail.EditText = string.Empty;
                position.X = detail.Location.X + detail.Body.EditBox.Left;
                return true;
            }

            HideDetail();
            return false;
        }

        /// <summary>
        /// Places the detail popup directly above the requested point, one popup height up, then
        /// aligns the list under its edit box.
        /// </summary>
        protected virtual void PositionHint(ref Point position)
        {
            if (Provider != null && Provider.Path != null && Provider.Path != string.Empty)
            {
                CompletionDetailPopup detail = DetailPopup;
                detail.PopupAt(new Point(position.X, position.Y - detail.Height));
                ShowDetailAt(ref position);
            }
        }

        /// <summary>
        /// Stopping the timer after one tick makes each restart show at most one hint.
        /// </summary>
        protected virtual void OnTimerTick(object sender, EventArgs e)
        {
            ShowHintForIndex(this.ListControl.CurrentIndex);
            this.FilterTimer.Enabled = false;
        }

        /// <summary>
        /// Needs a visible list, descriptions enabled and an index within the provider's count;
        /// otherwise the hint is hidden. An empty description shows nothing and returns without
        /// hiding.
        /// </summary>
        protected virtual void ShowHintForIndex(int index)
        {
            if (Visible && index >= 0 && Provider != null && Provider.ShowDescriptions && index < Provider.Count)
            {
                string text = Provider.Descriptions[index];
                if (text != string.Empty)
                {
                    SyntaxHintPopup hint = HintPopup;
                    // The hint's text source is detached while the description loads and
                    // reattached afterwards, then the hint list is reset.
                    SyntaxTokenList source = hint.Provider;
                    source.Lexer = Provider.Lexer;
                    hint.Provider = null;
                    ((SyntaxTextSource)source).LoadText(text);
                    hint.Provider = source;
                    hint.ResetList();
                    // Aligns the hint to the selected row relative to the first visible row. For
                    // example, selected 7, top 4 and 16-pixel rows give y = 48 at the list's right
                    // edge.
                    Point point = PointToScreen(new Point(Width, (ListControl.SelectedIndex - ListControl.TopIndex) * ListControl.ItemHeight));
                    hint.AdjustPosition(ref point);
                    Rectangle rectangle = new Rectangle(point.X, point.Y, hint.Width, hint.Height);
                    rectangle.Intersect(Bounds);
                    // If the hint would overlap the list, it moves to the list's left side
                    // instead.
                    if (!rectangle.IsEmpty)
                        point.X = Left - hint.Width;
                    hint.PopupAt(point);
                }

                return;
            }

            HideHint();
        }

        protected virtual void OnSelectionChanged(object sender, EventArgs e)
        {
            RefreshList();
        }

        protected override int GetItemCount()
        {
            return this.ListControl.Items.Count;
        }

        /// <summary>
        /// Swallows Space when delimiters commit, so the list box does not act on it.
        /// </summary>
        protected virtual void OnListKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && (this.Options & ControlFlags.CompleteOnDelimiter) != 0)
                e.Handled = true;
        }

        protected virtual void OnListMouseWheel(object sender, MouseEventArgs e)
        {
            HideHint();
        }

        /// <summary>
        /// Backspace with the caret at the start of the detail edit box climbs to the parent
        /// provider and restores its selection. The key is consumed even when there is no parent.
        /// </summary>
        protected virtual void OnTextKeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 8 && sender is TextBox && ((TextBox)sender).SelectionStart == 0)
            {
                if (Provider.Parent != null)
                {
                    Provider = Provider.Parent;
                    this.ListControl.SelectedIndex = Provider.SelectedIndex;
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// The back button climbs one level the same way, but does nothing at the root.
        /// </summary>
        protected virtual void OnDetailClick(object sender, EventArgs e)
        {
            if (Provider.Parent != null)
            {
                Provider = Provider.Parent;
                this.ListControl.SelectedIndex = Provider.SelectedIndex;
            }
        }

        /// <summary>
        /// Reads the typed text from the visible detail edit box, or else from the editor line
        /// between StartPoint and the caret. The line text is used only when the caret is on the
        /// start line and to its right. For example, on line "SELECT na" with StartPoint.X 7 and
        /// caret X 9, the text is "na". A caret past the line end takes the rest of the line; a
        /// start past the end gives an empty string. Returns whether any text was found.
        /// </summary>
        protected internal override bool SyncSelectionFromText()
        {
            if (Provider == null)
                return false;
            string text = null;
            if (detailPopup != null && detailPopup.Visible)
            {
                text = detailPopup.EditText;
            }
            else
            {
                EditorControl editor = OwnerControl;
                if (editor != null)
                {
                    Point point = editor.CaretPosition;

                    if (point.Y == StartPoint.Y)
                    {
                        if (point.X > StartPoint.X)
                        {
                            text = editor.Source.GetLineText(point.Y);

                            if (StartPoint.X < text.Length)
                                text = point.X < text.Length ? text.Substring(StartPoint.X, point.X - StartPoint.X)
                                    : text.Substring(StartPoint.X);
                            else
                                text = string.Empty;
                        }
                    }
                }
            }

            if (text != null)
            {
                // Prefix mode filters the list by the trimmed text; otherwise the first matching
                // item is selected, or the selection is cleared.
                if (PrefixMode)
                {
                    FilterText = text.Trim();
                }
                else
                {
                    int num = FindItem(text);
                    if (num >= 0)
                        this.ListControl.SelectedIndex = num;
                    else
                        this.ListControl.SelectedIndex = -1;
                }
            }
            else if (PrefixMode)
            {
                FilterText = string.Empty;
            }
            else
            {
                this.ListControl.SelectedIndex = -1;
            }

            return text != null;
        }

        protected override void SetItems(SyntaxTokenList items)
        {
            // Sorting is skipped for empty or single-item lists even when sortItems is on.
            this.ListControl.Sorted = sortItems && items != null && items.Count > 1;
            this.ListControl.LoadItems(items);
            this.ListControl.Images = items != null && items.Images != null ? items.Images : Images;
            HideHint();
            Point point = Location;
            // Moves the list only when a detail popup is shown for the new provider.
            if (ShowDetailAt(ref point))
                Location = point;
        }

        protected void OnLayoutChanged(object sender, EventArgs e)
        {
            // UpdateHeight runs second, so its row limit decides the final height while UpdateSize
            // decides the width.
            UpdateSize();
            UpdateHeight();
        }

        public override void ResetList()
        {
            this.ListControl.ResetItems();
        }

        public void DeselectAll()
        {
            this.ListControl.DeselectAll();
        }

        public SuggestionItem GetSelectedItem()
        {
            return this.ListControl.GetSelectedItem();
        }

        public SuggestionItem GetItemAt(int index)
        {
            return this.ListControl.GetItemAt(index);
        }

        public void SelectItemAt(int index)
        {
            this.ListControl.SelectItemAt(index);
        }

        public override void ApplyDefaults()
        {
            AutoResize = true;
        }

        public virtual void ResetHeight()
        {
            MaxVisibleItems = PopupDefaults.MaxItemCount;
        }

        protected internal AutoCompleteListBox ListControl
        {
            get
            {
                // The cast throws if the content control is not an AutoCompleteListBox.
                return (AutoCompleteListBox)ContentControl;
            }
        }

        protected internal Timer FilterTimer
        {
            get
            {
                if (filterTimer == null)
                {
                    filterTimer = new Timer();
                    filterTimer.Enabled = false;
                    // Created disabled; it starts only when RefreshList enables it.
                    filterTimer.Interval = SyntaxSettings.HintDelay;
                    filterTimer.Tick += new EventHandler(OnTimerTick);
                }

                return filterTimer;
            }
        }

        protected internal virtual SyntaxHintPopup HintPopup
        {
            get
            {
                if (hintPopup == null)
                {
                    hintPopup = new SyntaxHintPopup(OwnerControl);
                    // Disabled so the hint does not take mouse or keyboard input.
                    hintPopup.Enabled = false;
                    hintPopup.Provider = new SyntaxTextSource();
                    SyntaxHintPopup hint = hintPopup;
                    hint.Options = hint.Options & ~ControlFlags.Sizeable;
                }

                return hintPopup;
            }
        }

        protected internal virtual CompletionDetailPopup DetailPopup
        {
            get
            {
                if (detailPopup == null)
                {
                    // Handlers are wired once per popup instance; after deactivation clears the
                    // field, a new instance is wired again.
                    detailPopup = new CompletionDetailPopup(OwnerControl, this);
                    detailPopup.Body.EditBox.KeyPress += new KeyPressEventHandler(OnTextKeyPress);
                    detailPopup.Body.EditBox.LostFocus += new EventHandler(OnEditLostFocus);
                    detailPopup.Body.BackButton.Click += new EventHandler(OnDetailClick);
                }

                return detailPopup;
            }
        }

        public int MaxVisibleItems
        {
            get
            {
                return maxVisibleItems;
            }

            set
            {
                // Resizes only when the value actually changes.
                if (maxVisibleItems != value)
                {
                    maxVisibleItems = value;
                    UpdateHeight();
                }
            }
        }

        public bool PrefixMode
        {
            get
            {
                return this.ListControl.PrefixMode;
            }

            set
            {
                this.ListControl.PrefixMode = value;
            }
        }

        public string FilterText
        {
            get
            {
                return this.ListControl.FilterText;
            }

            set
            {
                this.ListControl.FilterText = value;
            }
        }

        public bool SortItems
        {
            get
            {
                return sortItems;
            }

            // Unlike SetItems, this applies sorting immediately whatever the item count.
            set
            {
                sortItems = value;
                this.ListControl.Sorted = value;
            }
        }

        public SuggestionItem[] AllItems
        {
            get
            {
                // Returns a new array copied from every item, not only the filtered ones, so
                // changing it does not affect the list.
                SuggestionItem[] items = new SuggestionItem[this.ListControl.AllItemsCount];
                ((SuggestionCollection)this.ListControl.AllItems).CopyTo(items);
                return items;
            }
        }

        /// <summary>
        /// Subscribers attach straight to the list's SelectedIndexChanged event.
        /// </summary>
        public event EventHandler SelectionChanged
        {
            add
            {
                this.ListControl.SelectedIndexChanged += value;
            }

            remove
            {
                this.ListControl.SelectedIndexChanged -= value;
            }
        }

        /// <summary>
        /// These explicit IPositionedControl members only forward to the matching Control members
        /// of this popup.
        /// </summary>
        bool IPositionedControl.CanFocus
        {
            get
            {
                return CanFocus;
            }
        }

        bool IPositionedControl.Visible
        {
            get
            {
                return Visible;
            }

            set
            {
                Visible = value;
            }
        }

        Point IPositionedControl.Location
        {
            get
            {
                return Location;
            }

            set
            {
                Location = value;
            }
        }

        int IPositionedControl.Left
        {
            get
            {
                return Left;
            }

            set
            {
                Left = value;
            }
        }

        int IPositionedControl.Top
        {
            get
            {
                return Top;
            }

            set
            {
                Top = value;
            }
        }

        int IPositionedControl.Width
        {
            get
            {
                return Width;
            }

            set
            {
                Width = value;
            }
        }

        int IPositionedControl.Height
        {
            get
            {
                return Height;
            }

            set
            {
                Height = value;
            }
        }

        Rectangle IPositionedControl.Bounds
        {
            set
            {
                Bounds = value;
            }
        }

        Rectangle IPositionedControl.ClientRectangle
        {
            get
            {
                return ClientRectangle;
            }
        }

        Control IPositionedControl.Parent
        {
            get
            {
                return Parent;
            }

            set
            {
                Parent = value;
            }
        }

        bool IPositionedControl.Enabled
        {
            get
            {
                return Enabled;
            }
        }

        bool IPositionedControl.IsHandleCreated
        {
            get
            {
                return IsHandleCreated;
            }
        }

        event EventHandler IPositionedControl.Click
        {
            add
            {
                Click += value;
            }

            remove
            {
                Click -= value;
            }
        }
    }
}
