/*
 * A DevExpress popup container editor that treats its text as tokens whose ranges come from
 * WordRangeFinder. Clicks and arrow keys select whole tokens, inserted text is padded with spaces,
 * and single-quoted string values are displayed without their quotes. IsInvokeCloseUp is a
 * one-shot flag: construction and Reset set it, and the next ShowPopup selects all text and clears
 * it. Enter validates modified text and closes the popup, or closes it and focuses the parent when
 * nothing changed. When popup width auto-detection is off, the editor's width is pinned to the
 * popup form's minimum width.
 */
namespace MaskedEdit {
    using spwrYRfjDcBtBPk8Xo;
    using Devart.SytaTor.Interfaces;
    using Devart.Diagram;
    using DevExpress.Utils.Drawing;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Drawing;
    using DevExpress.XtraEditors.Mask;
    using DevExpress.XtraEditors.Popup;
    using DevExpress.XtraEditors.Registrator;
    using DevExpress.XtraEditors.ViewInfo;
    using DevExpress.XtraEditors;
    using System.Windows.Forms;
    using System;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Drawing;
    using System.Linq;
    using Wintellect.PowerCollections;
    using System.Text;
    using System.Collections.Generic;
    using u5kT5bK9rq83cc4Y4Y;
    using adhLPeemcbPlfQeevK;

    internal class SegmentPopupEdit : PopupContainerEdit {
        /// <summary>
        /// Win32 key-down message id, compared against raw Msg values in ProcessCmdKey and
        /// OnMaskBoxWndProc.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;

        private bool IsInvokeCloseUp;
        /// <summary>
        /// Read in OnPropertiesChanged; false makes every properties change reset the editor width
        /// from PopupFormMinSize.
        /// </summary>
        private bool popupFormMinWidthAutoDetect;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SegmentPopupEdit(bool popupFormMinWidthAutoDetect) {
            // Closing on lost focus lets the popup go away when focus leaves the editor, because
            // the mouse-down close behaviour is switched off below.
            base.Properties.CloseOnLostFocus = true;
            IsInvokeCloseUp = true;
            this.popupFormMinWidthAutoDetect = popupFormMinWidthAutoDetect;
            // Subscribed once here, so quoted values are unquoted for display for the editor's
            // whole lifetime.
            QueryDisplayText += new DevExpress.XtraEditors.Controls.QueryDisplayTextEventHandler(editor_QueryDisplayText);
        }

        protected override EditorClassInfo EditorClassInfo {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                // Describes this editor to DevExpress under the name "OperandEdit", using
                // OperandEditor, the popup container view info and a button-edit painter.
                return new EditorClassInfo("OperandEdit", typeof(SegmentPopupEdit), typeof(OperandEditor), typeof(PopupContainerEditViewInfo), new ButtonEditPainter(), false);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Reset() {
            // The flag is set again before the base reset, so the first popup shown after a reset
            // selects the whole text.
            IsInvokeCloseUp = true;
            base.Reset();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InsertWithSpacing(string text, bool removeSelection) {
            string tokenText;
            // Spacing depends on the caret: with a selection or empty text the text goes in
            // unpadded; at position 0 a trailing space is added; inside the text both sides are
            // padded; at the end a leading space is added. For example, Text "a b" with the caret
            // at 3 and text "c" inserts " c", giving "a b c".
            if (SelectionLength != 0 || String.IsNullOrEmpty(this.Text))
                tokenText = text;
            else if (SelectionStart == 0) {
                tokenText = text + " ";
            } else if (SelectionStart < this.Text.Length) {
                tokenText = " " + text + " ";
            } else {
                tokenText = " " + text;
            }
            AddTokenTextCore(tokenText, removeSelection);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnPropertiesChanged() {
            base.OnPropertiesChanged();
            if (!this.popupFormMinWidthAutoDetect) {
                // The minimum width is raised to the same value so layout cannot shrink the editor
                // below the popup form's minimum width.
                this.Width = this.Properties.PopupFormMinSize.Width;
                this.MinimumSize = new Size(this.Width, this.MinimumSize.Height);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddTokenTextCore(string tokenText, bool removeSelection) {
            // Replaces the current selection with tokenText in a copy of Text, then places the
            // caret or selection. Without removeSelection the caret lands just after the inserted
            // text: Text "ab", caret at 1 and " x " give "a x b" with the caret at 4.
            string selectedText = null;
            System.Text.StringBuilder result = new System.Text.StringBuilder(this.Text);
            if (removeSelection)
                selectedText = result.ToString(SelectionStart, SelectionLength);
            result.Remove(SelectionStart, SelectionLength);
            result.Insert(SelectionStart, tokenText);
            Pair<int, int> tokenRange;
            if (!removeSelection)
                tokenRange = default(Pair<int, int>);
            else
                tokenRange = WordRangeFinder.JMdlbigshg(result.ToString(), SelectionStart, false);
            // A (0,0) pair is treated as "no token found", so a token range that really starts at
            // 0 with length 0 takes this branch too.
            if (tokenRange == default(Pair<int, int>)) {
                // SelectionStart is read before Text is replaced, and the caret is then placed
                // relative to this saved start.
                int oldPos = SelectionStart;
                this.Text = result.ToString();
                SelectionStart = oldPos + tokenText.Length;
                SelectionLength = 0;
            } else {
                if (!string.IsNullOrEmpty(selectedText)) {
                    // Second is used as a length here: the found token is replaced by the
                    // previously selected text, which then becomes the new selection.
                    result.Remove(tokenRange.First, tokenRange.Second);
                    result.Insert(tokenRange.First, selectedText);
                }
                this.Text = result.ToString();
                SelectionStart = tokenRange.First;
                SelectionLength = string.IsNullOrEmpty(selectedText) ? tokenRange.Second : selectedText.Length;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnMouseDownClosePopup() {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            if (msg.Msg == WM_KEYDOWN) {
                // On Enter, modified text is validated first and the popup closed only if still
                // open; unmodified text just closes the popup and moves focus to the parent.
                // Either way base processing still runs below.
                if (msg.WParam.ToInt32() == (int)Keys.Return) {
                    if (IsModified) {
                        DoValidate(PopupCloseMode.Normal);
                        if (IsPopupOpen)
                            ClosePopup();
                    } else {
                        ClosePopup();
                        Parent.Focus();
                    }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnMaskBoxWndProc(ref Message m) {
            // The base handles the key first, so the arrow has already moved the caret when the
            // token check runs.
            base.OnMaskBoxWndProc(ref m);
            if (m.Msg == WM_KEYDOWN) {
                // Virtual-key codes 37 and 39 are the Left and Right arrows; each tries to select
                // the token the caret now borders.
                if ((int)m.WParam == 37) {
                    TryMoveToNearestToken(MaskSeekMode.Left);
                    return;
                }
                if ((int)m.WParam == 39) {
                    TryMoveToNearestToken(MaskSeekMode.Right);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnEditorKeyDown(KeyEventArgs e) {
            base.OnEditorKeyDown(e);
            // Tab is marked handled only while a popup form exists, sending focus into the popup
            // instead of the next control.
            if ((e.Handled = (e.KeyCode == Keys.Tab && PopupForm != null)))
                this.PopupForm.Focus();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool IsAcceptCloseMode(PopupCloseMode mode) {
            // Every close mode is accepted, so no way of closing the popup is refused.
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnMaskBox_MouseDown(object sender, MouseEventArgs e) {
            base.OnMaskBox_MouseDown(sender, e);
            // A left click selects the whole token containing the caret, if there is one.
            if (e.Button == MouseButtons.Left)
                TryMoveToNearestToken(MaskSeekMode.Any);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool TryMoveToNearestToken(MaskSeekMode direction) {
            bool result = false;
            Pair<int, int> posAndLength = default(Pair<int, int>);
            // Any picks the first token whose range contains the caret. Left and Right select only
            // when the caret sits at the token's end (Left) or start (Right). For example, with
            // Text "ab cd", caret at 3, moving Right and a returned range (3,2), "cd" gets
            // selected.
            if (direction == MaskSeekMode.Any) {
                List<Pair<int, int>> words = WordRangeFinder.Brql9CUPsA(this.Text);
                if (words != null) {
                    posAndLength = words.Find(IsSelectionInRange);
                    result = !(posAndLength == default(Pair<int, int>));
                }
            } else {
                posAndLength = WordRangeFinder.JMdlbigshg(this.Text, SelectionStart, direction == MaskSeekMode.Left);
                result = (posAndLength != default(Pair<int, int>) && ((SelectionStart == posAndLength.First && direction == MaskSeekMode.Right) || (SelectionStart == posAndLength.First + posAndLength.Second && direction == MaskSeekMode.Left)));
            }

            if (result) {
                MaskBox.MaskBoxSelect(posAndLength.First, posAndLength.Second);
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnGotFocus(System.EventArgs e) {
            // The selection is saved before the base focus handling and restored after it, so
            // gaining focus keeps the selection that was there before.
            int selStart = SelectionStart;
            int selLength = SelectionLength;
            base.OnGotFocus(e);
            if (IsMaskBoxAvailable) {
                MaskBox.MaskBoxSelect(selStart, selLength);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override PopupBaseForm CreatePopupForm() {
            return new SegmentPopupForm(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnMouseDown(MouseEventArgs e) {
            EditHitInfo hitInfo = base.ViewInfo.CalcHitInfo(new Point(e.X, e.Y));
            // A left click on the editor while the popup is closed opens it when the click count
            // matches ShowDropDown (one for SingleClick, two for DoubleClick); every other click
            // goes to the base handler.
            if (((e.Button == MouseButtons.Left) && ((hitInfo.HitTest != EditHitTest.None) && !this.IsPopupOpen)) && ((((this.Properties.ShowDropDown == ShowDropDown.DoubleClick) && (e.Clicks == 2)) || ((this.Properties.ShowDropDown == ShowDropDown.SingleClick) && (e.Clicks == 1))))) {
                this.ShowPopup();
            } else {
                base.OnMouseDown(e);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ShowPopup() {
            base.ShowPopup();
            if (IsInvokeCloseUp) {
                // Selecting all text only on the first show after construction or Reset lets a
                // later reopen keep the user's caret.
                MaskBox.MaskBoxSelect(0, this.Text.Length);
                IsInvokeCloseUp = false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void editor_QueryDisplayText(object sender, DevExpress.XtraEditors.Controls.QueryDisplayTextEventArgs e) {
            // Length above 1 keeps a lone quote from being stripped. A value such as 'it''s'
            // displays as it's, with doubled quotes collapsed; only the display text changes, not
            // EditValue.
            if (e.EditValue is string && ((string)e.EditValue).Length > 1) {
                string str = e.EditValue as string;
                if (str[0] == '\'' && str[str.Length - 1] == '\'') {
                    e.DisplayText = str.Substring(1, str.Length - 2).Replace("''", "'");
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsSelectionInRange(Pair<int, int> curRange) {
            // The end is inclusive, so a caret just after a token still counts: range (3,2)
            // matches caret positions 3 through 5.
            return (curRange.First <= SelectionStart
                && SelectionStart <= (curRange.First + curRange.Second));
        }

        private enum MaskSeekMode {
            Left = 0,
            Any = 1,
            Right = 2
        }
    }
}
