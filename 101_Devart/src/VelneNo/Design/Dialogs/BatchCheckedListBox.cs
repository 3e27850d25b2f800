using System.Windows.Forms;

namespace VelneNo.Design.Dialogs
{
    /// <summary>
    /// Отрисовка списка без моргания
    /// </summary>
    internal class BatchCheckedListBox : CheckedListBox
    {
        /// <summary>
        /// This is the nesting depth of open batches. Every BeginBatchUpdate needs a matching
        /// EndBatchUpdate.
        /// </summary>
        private int batchUpdateCount;

        /// <summary>
        /// Конструктор
        /// </summary>
        public BatchCheckedListBox()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }

        /// <summary>
        /// Начать операцию
        /// </summary>
        public void BeginBatchUpdate()
        {
            this.BeginUpdate();
            this.batchUpdateCount++;
        }

        /// <summary>
        /// Закончить операцию
        /// </summary>
        public void EndBatchUpdate()
        {
            this.EndUpdate();
            this.batchUpdateCount--;
            // Only the outermost EndBatchUpdate repaints, once the nesting depth drops back to
            // zero. An unmatched call pushes the count below zero, and after that no call
            // repaints.
            if (this.batchUpdateCount == 0) this.Invalidate();
        }

        /// <summary>
        /// Если список заблокирован, отрисовка отключается
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // OnPaint is skipped while any batch is open, so items can change without flicker.
            if (this.batchUpdateCount == 0) base.OnPaint(e);
        }

    }
}
