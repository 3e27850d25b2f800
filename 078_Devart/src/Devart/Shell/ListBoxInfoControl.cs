using System;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraEditors;
using System.Drawing.Drawing2D;
using DevExpress.Utils;

namespace Devart.Shell {
	/// <summary>
	/// Панель информации списка выделенных элементов 
	/// </summary>
	public class ListBoxInfoControl : DevExpress.XtraEditors.PanelControl {
		private const int maxVisibleItemsCount = 12;

		/// <summary>
		/// Надпись с информацией о выделенных элементах
		/// </summary>
		private System.Windows.Forms.Label lblItemsInfo;

		/// <summary>
		/// Список элементов
		/// </summary>
		private DevExpress.XtraEditors.ListBoxControl lbxItems;

		/// <summary>
		/// Индекс верхнего видимого элемента после последнего выделения
		/// </summary>
		private int previousItemIndex;

		/// <summary>
		/// Признак прокрутки колесом мыши
		/// </summary>
		private bool mouseWheel;

		/// <summary>
		/// Признак прокрутки колесом мыши вверх
		/// </summary>
		private bool mouseWheelHide;

		/// <summary>
		/// Признак отмены действий
		/// </summary>
		private bool undo;

		/// <summary>
		/// ИНициализирует свойства элемента управления
		/// </summary>
		public ListBoxInfoControl() {
			InitializeComponent();
			lbxItems.ScrollInfo.VScroll_Scroll += lbxItems_ScrollInfo_VScroll_Scroll;
			lbxItems.ScrollInfo.VScroll_ValueChanged += lbxItems_ScrollInfo_VScroll_ValueChanged;
		}

		/// <summary>
		/// Высвобождает ресурсы
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				lbxItems.ScrollInfo.VScroll_Scroll -= lbxItems_ScrollInfo_VScroll_Scroll;
				lbxItems.ScrollInfo.VScroll_ValueChanged -= lbxItems_ScrollInfo_VScroll_ValueChanged;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Возвращает список с элементами для отображения
		/// </summary>
		public DevExpress.XtraEditors.Controls.ListBoxItemCollection Items {
			get {
				return lbxItems.Items;
			}
		}

		/// <summary>
		/// Индекс выделенного элемента в списке
		/// </summary>
		public int SelectedIndex {
			get {
				// The selection always runs contiguously from item 0, so the highest selected
				// index equals the count minus one; with no selection this returns -1.
				return lbxItems.SelectedIndices.Count - 1;
			}
			set {
				this.SelectItems(value);
			}
		}

		/// <summary>
		/// Возвращает высоту отображаемой области
		/// </summary>
		public int VisibleHeight {
			get {
				int itemsCount = this.lbxItems.Items.Count;
				if (itemsCount > maxVisibleItemsCount) {
					itemsCount = maxVisibleItemsCount;
				}
				else if (itemsCount == 1) {
					// A single item is given the height of two rows, so the popup is never only
					// one row tall.
					itemsCount++;
				}

				// For example, 20 items are capped at 12: 12 times 14 plus a 22-pixel label gives
				// 190.
				return itemsCount * this.lbxItems.ItemHeight + this.lblItemsInfo.Height;
			}
		}

		/// <summary>
		/// Производятся ли действия отмены или повтора
		/// </summary>
		public bool Undo {
			get {
				return this.undo;
			}
			set {
				this.undo = value;
			}
		}
		
		/// <summary>
		/// Обработчик события пользовательского выбора элемента
		/// </summary>
		public event EventHandler ItemClick;

		/// <summary>
		/// Генерирует события ItemClick
		/// </summary>
		private void OnItemClick() {
			if (ItemClick != null)
				ItemClick(this, EventArgs.Empty);
		}

		/// <summary>
		/// Выделяет элементы списка
		/// </summary>
		/// <param name="itemCount">Количество выделенных элементов</param>
		private void SelectItems(int itemCount) {
			// A negative value, such as -1 from IndexFromPoint outside any item, leaves the
			// selection unchanged.
			if (itemCount < 0)
				return;

			this.lbxItems.BeginUpdate();
			this.lbxItems.SelectedIndex = itemCount;

			// Selects every item from the top down to the given one, because choosing an undo or
			// redo step also applies all the steps above it.
			for (int i = 0; i <= itemCount; i++) 
				this.lbxItems.SetSelected(i, true);
		
			this.lbxItems.EndUpdate();
 
			// The label shows the number of steps, which is the index plus one.
			if (this.undo)
				this.lblItemsInfo.Text = itemCount == 0 ? ShellSR.UndoSingleAction : String.Format(System.Globalization.CultureInfo.CurrentCulture, ShellSR.UndoActions, (itemCount + 1));
			else
				this.lblItemsInfo.Text = itemCount == 0 ? ShellSR.RedoSingleAction : String.Format(System.Globalization.CultureInfo.CurrentCulture, ShellSR.RedoActions, (itemCount + 1));
		}

		/// <summary>
		/// Инициализирует элементы формы
		/// </summary>
		private void InitializeComponent() {
			this.lbxItems = new DevExpress.XtraEditors.ListBoxControl();
			this.lblItemsInfo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lbxItems
			// 
			this.lbxItems.Appearance.Options.UseFont = true;
			this.lbxItems.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.lbxItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbxItems.ItemHeight = 14;
			this.lbxItems.Name = "lbxItems";
			this.lbxItems.Location = new System.Drawing.Point(0, 0);
			this.lbxItems.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
			this.lbxItems.ShowToolTips = false;
			this.lbxItems.Size = new System.Drawing.Size(167, 22);
			this.lbxItems.TabIndex = 0;
			this.lbxItems.PreviewKeyDown += lbxItems_PreviewKeyDown;
			this.lbxItems.MouseMove += lbxItems_MouseMove;
			this.lbxItems.MouseDown += lbxItems_MouseDown;
			this.lbxItems.MouseUp += lbxItems_MouseUp;
			this.lbxItems.MouseWheel += lbxItems_MouseWheel;
			this.lbxItems.KeyDown += lbxItems_KeyDown;
			// 
			// lblItemsInfo
			// 
			this.lblItemsInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblItemsInfo.BackColor = System.Drawing.SystemColors.ControlLight;
			this.lblItemsInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblItemsInfo.Name = "lbItemsInfo";
			this.lblItemsInfo.Size = new System.Drawing.Size(167, 22);
			this.lblItemsInfo.TabIndex = 1;
			this.lblItemsInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ListBoxInfoControl
			// 
			this.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.Controls.Add(this.lbxItems);
			this.Controls.Add(this.lblItemsInfo);
			this.ResumeLayout();
		}

		/// <summary>
		/// Обрабатывает нажатия клавиш
		/// </summary>
		private void lbxItems_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
			this.lbxItems.Focus();
			int topIndex = this.lbxItems.SelectedIndex;
					
			switch (e.KeyData) {
				case Keys.Down:
					topIndex++; goto default;
				case Keys.Up:
					topIndex--; goto default;
				case Keys.End:
					topIndex = this.lbxItems.ItemCount - 1; goto default;
				case Keys.Home:
					topIndex = 0; goto default;
				case Keys.PageDown:
					topIndex += maxVisibleItemsCount; goto default;
				case Keys.PageUp:
					topIndex -= maxVisibleItemsCount; goto default;
				case Keys.Enter:
					OnItemClick(); break;
				default:
					// Clamps the target into 0 to ItemCount minus 1, so Up on the first item or
					// PageDown near the end stays in range.
					topIndex = Math.Max(0, Math.Min(this.lbxItems.ItemCount - 1, topIndex));
					this.SelectItems(topIndex);
					this.previousItemIndex = this.lbxItems.TopIndex;
					break;
			}
		}

		/// <summary>
		/// Обрабатывает событие прокрутки с помощью мыши
		/// </summary>
		private void lbxItems_MouseWheel(object sender, MouseEventArgs e) {
			this.mouseWheel = true;
			// A positive Delta is an upward wheel turn; the scroll handler then selects down to
			// the top visible item rather than the bottom one.
			this.mouseWheelHide = (e.Delta > 0);
		}

		/// <summary>
		/// Обработчик события изменения положения ползунока полосы прокрутки
		/// </summary>
		private void lbxItems_ScrollInfo_VScroll_ValueChanged(object sender, EventArgs e) {
			// Only scroll changes caused by the wheel are handled; the flag is reset so the next
			// change is not mistaken for another wheel turn.
			if (!this.mouseWheel)
				return;
			this.mouseWheel = false;
			if (this.mouseWheelHide) {
				SelectItems(this.lbxItems.TopIndex);
			}
			else {
				// Integer division happens before the conversion, so this is the number of whole
				// rows that fit.
				double lastItemNumber = Convert.ToDouble(this.lbxItems.Height / this.lbxItems.ItemHeight);
				SelectItems(this.lbxItems.TopIndex + Convert.ToInt32(Math.Truncate(lastItemNumber)) - 1);
			}
			this.previousItemIndex = this.lbxItems.TopIndex;
		}

		/// <summary>
		/// Обработчик события полосы прокрутки
		/// </summary>
		private void lbxItems_ScrollInfo_VScroll_Scroll(object sender, ScrollEventArgs e) {
			// Compares against the top index saved after the last selection to tell whether the
			// scrollbar moved down or up.
			if (e.NewValue > this.previousItemIndex) {
				double lastItemNumber = Convert.ToDouble(this.lbxItems.Height / this.lbxItems.ItemHeight);
				SelectItems(this.lbxItems.TopIndex + Convert.ToInt32(Math.Truncate(lastItemNumber)) - 1);
			}
			else if (e.NewValue < this.previousItemIndex) {
				SelectItems(e.NewValue);

			}
			this.previousItemIndex = this.lbxItems.TopIndex;
		}

		/// <summary>
		/// Обрабатывает событие перемещения указателя мыши по списку
		/// </summary>
		private void lbxItems_MouseMove(object sender, MouseEventArgs e) {
			this.lbxItems.Focus();
			SelectItems(this.lbxItems.IndexFromPoint(e.Location));
		}

		/// <summary>
		/// Обрабатывает событие отпускания левой кнопки мыши
		/// </summary>
		private void lbxItems_MouseUp(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Left) {
				OnItemClick();
			}
		}

		/// <summary>
		/// Обрабатывает событие нажатия кнопки мыши по списку
		/// </summary>
		private void lbxItems_MouseDown(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Left) {
				// Clears the clicked item on mouse down; the MouseUp handler then reports the
				// click.
				int index = this.lbxItems.IndexFromPoint(e.Location);
				if (index >= 0)
					this.lbxItems.SetSelected(index, false);
			}
		}

		/// <summary>
		/// Обрабатывает нажатия клавиш
		/// </summary>
		private void lbxItems_KeyDown(object sender, KeyEventArgs e) {
			// Marks every key as handled so the list box's own key handling does not change the
			// selection set in PreviewKeyDown.
			e.Handled = true;
		}

	}
}
