using DevExpress.Utils;
using DevExpress.XtraEditors;
using Devart.Diagram;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QueryBuilderSupport
{
    /// <summary>
    /// Adapts a DevExpress MemoEdit to the diagram's ITextBox contract; disposing this wrapper
    /// disposes the editor it owns.
    /// </summary>
    internal class MemoTextBox : ITextBox, IDisposable
    {
        private readonly MemoEdit memoEdit;

        /// <summary>
        /// AutoSize is off so the editor keeps the Bounds the diagram assigns instead of resizing
        /// to its text.
        /// </summary>
        public MemoTextBox() => memoEdit = new MemoEdit { AutoSize = false };

        public void Dispose() => memoEdit.Dispose();

        public bool Visible
        {
            get => memoEdit.Visible;
            set => memoEdit.Visible = value;
        }

        public bool AcceptsReturn
        {
            get => memoEdit.Properties.AcceptsReturn;
            set => memoEdit.Properties.AcceptsReturn = value;
        }

        /// <summary>
        /// Multiline is stored as word wrap, and the getter reads word wrap back, so the two always
        /// agree.
        /// </summary>
        public bool Multiline
        {
            get => memoEdit.Properties.WordWrap;
            set
            {
                memoEdit.Properties.WordWrap = value;
                // A vertical scroll bar comes only with wrapping; single-line mode shows none.
                memoEdit.Properties.ScrollBars = value ? ScrollBars.Vertical : ScrollBars.None;
            }
        }

        public string Text
        {
            get => memoEdit.Text;
            set => memoEdit.Text = value;
        }

        public Rectangle Bounds
        {
            get => memoEdit.Bounds;
            set => memoEdit.Bounds = value;
        }

        public HorizontalAlignment TextAlign
        {
            get
            {
                // The getter reads Appearance.TextOptions.HAlignment, the same property the setter
                // writes, so a set value is read back through this path.
                switch (memoEdit.Properties.Appearance.TextOptions.HAlignment)
                {
                    case HorzAlignment.Center:
                        return HorizontalAlignment.Center;
                    case HorzAlignment.Far:
                        return HorizontalAlignment.Right;
                    case HorzAlignment.Near:
                        return HorizontalAlignment.Left;
                    default:
                        // Any other alignment, such as Default, reads as Left.
                        return HorizontalAlignment.Left;
                }
            }
            set
            {
                // Values outside the three named alignments leave the current setting unchanged.
                switch (value)
                {
                    case HorizontalAlignment.Center:
                        memoEdit.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
                        break;
                    case HorizontalAlignment.Right:
                        memoEdit.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
                        break;
                    case HorizontalAlignment.Left:
                        memoEdit.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
                        break;
                }
            }
        }

        public Font Font
        {
            get => memoEdit.Font;
            set => memoEdit.Font = value;
        }

        public int SelectionStart
        {
            get => memoEdit.SelectionStart;
            set => memoEdit.SelectionStart = value;
        }

        public void SelectAll() => memoEdit.SelectAll();

        /// <summary>
        /// Exposes the underlying control so the caller can host it in a parent.
        /// </summary>
        public Control EditorControl => memoEdit;

        /// <summary>
        /// The events forward straight to the editor, so handlers must be removed from this wrapper
        /// to detach them from the editor.
        /// </summary>
        public event EventHandler LostFocus
        {
            add => memoEdit.LostFocus += value;
            remove => memoEdit.LostFocus -= value;
        }

        public event KeyEventHandler KeyDown
        {
            add => memoEdit.KeyDown += value;
            remove => memoEdit.KeyDown -= value;
        }

        public event EventHandler TextChanged
        {
            add => memoEdit.TextChanged += value;
            remove => memoEdit.TextChanged -= value;
        }
    }
}
