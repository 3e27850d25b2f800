using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	#region Форма автодополения
	/// <summary>
	/// Форма автодополения.
	/// </summary>
	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
	internal class CompletionDropDown : SuggestionForm, IAutoCompleteHost, ISuggestionSource, PaintSurface
	{
		#region Поля

		private const int WM_KEYDOWN = 0x0100;
		private const int WM_CHAR = 0x0102;
		private const int WM_SYSKEYDOWN = 0x0104;

		private HintPopup hintPopup;
		private DetailPopup detailPopup;
		private Timer refreshTimer;
		private int maxVisibleItems = Defaults.IndentWidth;
		private bool sortItems = true;

		#endregion

		#region Конструкторы

		/// <summary>
		/// Создаёт объект.
		/// </summary>
		/// <param name="parent">Редактор, куда добавлять.</param>
		public CompletionDropDown(SyntaxEditor parent)
			: base(parent)
		{
			// Only the close-on-outside-click flag is cleared; other inherited key actions stay.
			KeyActions = KeyActions & (PopupOptions)(~PopupOptions.CloseOnClickOutside);
			Sizable = true;
			// With no items yet, this gives the minimum height.
			UpdateSize();
			ListControl.Changed += new EventHandler(OnResizeRequested);
			ListControl.TabStop = false;
			Font = new Font(Defaults.UiFontName, Defaults.BaseFontSize);
		}
		/// <summary>
		/// Освобождает ресурсы.
		/// </summary>
		/// <param name="disposing">Истина - если освобождаются управляемые ресурсы.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && refreshTimer != null) refreshTimer.Dispose();
			base.Dispose(disposing);
		}

		#endregion

		#region Внутренние методы

		/// <summary>
		/// Проверяет начинается ли строка с заданного текста.
		/// </summary>
		/// <param name="text">Текст для проверки.</param>
		/// <param name="index">Индекс.</param>
		/// <returns>Истина - если начилается.</returns>
		bool StartsWith(string text, int index)
		{
			// An out-of-range index, including -1 for no selection, gives false, so callers may
			// pass SelectedIndex unchecked.
			if (index >= 0 && index < ListControl.Items.Count)
			{
				string item = ((NamedIndex)ListControl.Items[index]).Name;
				// The item is cut to the typed length, so this is a case-insensitive prefix test.
				// Text "se" matches "Select". Empty text matches every item. Text longer than the
				// item matches only an equal string.
				item = item.Substring(0, Math.Min(item.Length, text.Length));
				return string.Compare(text, item, true) == 0;
			}
			return false;
		}
		/// <summary>
		/// Возвращает индекс элемента начинающийся с заданного текста.
		/// </summary>
		/// <param name="text">Текст для поиска.</param>
		/// <returns>Индекс элемента. -1 - не найдено.</returns>
		int IndexOf(string text)
		{
			int index;
			// The current selection wins while it still matches, so typing more characters does
			// not jump to an earlier match.
			if (StartsWith(text, ListControl.SelectedIndex))
				return ListControl.SelectedIndex;
			for (index = 0; index < ListControl.Items.Count; index++)
				if (StartsWith(text, index))
				{
					return index;
				}
			return -1;
		}
		/// <summary>
		/// Обновляет высоту формы по числу видимых элементов.
		/// </summary>
		void UpdateSize()
		{
			// This runs only when AutoDismiss is set. With 8 max rows, 20 items and item height
			// 16, height is 8*16 plus SecondaryPairCount, but never below MinPanelWidth.
			if (AutoDismiss)
				ClientSize = new Size(ClientRectangle.Width,
					Math.Max(Math.Min(maxVisibleItems, ListControl.Items.Count) * ListControl.ItemHeight + Defaults.SecondaryPairCount,
					Defaults.MinPanelWidth));
		}

		#endregion

		#region Область перегрузки

		/// <summary>
		/// Закрывает форму.
		/// </summary>
		protected internal override void OnBeforeShow()
		{
			// Any open instance closes without accepting. The dropped reference makes
			// DetailPopupView create a fresh popup.
			if (Visible)
				Close(false);
			if (detailPopup != null)
				detailPopup.Dispose();
			detailPopup = null;
		}
		/// <summary>
		/// Проверяет, является ли указанный элемент управления частью формы.
		/// </summary>
		/// <param name="control">Проверяемый элемент управления.</param>
		/// <returns>Истина - если элемент является частью формы.</returns>
		protected internal override bool ContainsControl(Control control)
		{
			if (!base.ContainsControl(control))
			{
				if (detailPopup != null)
				{
					// The detail popup, its input box and back button count as part of this form.
					return (control == detailPopup || control == detailPopup.Content ||
						control == detailPopup.Content.GetInputBox() || control == detailPopup.Content.GetUnderlineLabel());
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// Обрабатывает сообщения окна.
		/// </summary>
		/// <param name="m">Сообщение.</param>
		protected override void ForwardMessage(ref Message m)
		{
			// While the detail popup is visible, messages are not passed to the base.
			if (detailPopup != null && detailPopup.Visible)
				return;
			base.ForwardMessage(ref m);
		}
		/// <summary>
		/// Выполняет предварительную обработку сообщения и определяет, должно ли оно быть передано в функцию DefWndProc.
		/// </summary>
		/// <param name="m">Сообщение, передаваемое для обработки.</param>
		/// <returns>Истина - если сообщение было обработано, ложь - в противном случае.</returns>
		protected override bool ProcessKeyPreview(ref Message m)
		{
			if (m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN)
			{
				Keys keysData = (Keys)m.WParam.ToInt32() & Keys.KeyCode;
				// Tab or Space accepts only when enabled in KeyActions and with no modifier but
				// Shift. Returning true keeps the key from reaching the editor.
				if (keysData == Keys.Tab && (KeyActions & PopupOptions.AutoReplaceWithKeyTab) != 0 ||
					keysData == Keys.Space && (KeyActions & PopupOptions.AutoReplaceWithKeySpace) != 0)
				{
					if ((Control.ModifierKeys == 0 ||
						Control.ModifierKeys == Keys.Shift))
					{
						Close(true);
						return true;
					}
				}
				// Navigation keys return false so they pass on to the list instead of through
				// HandleMessage.
				if (Array.IndexOf<Keys>(ListControl.NavigationKeys, keysData) >= 0)
					return false;
			}
			if (HandleMessage(ref m))
				return true;
			SyntaxEditor parent_ = GetEditorHost();
			if (m.Msg == WM_CHAR && parent_ != null)
			{
				if ((Control.ModifierKeys == 0 ||
					Control.ModifierKeys == Keys.Shift))
				{
					char c = (char)m.WParam.ToInt32();
					// A typed delimiter accepts the selection before the character goes on. The c
					// >= ' ' test leaves out control characters such as backspace.
					if ((KeyActions & PopupOptions.ShowOnTyping) != 0 &&
						c >= ' ' &&
						parent_.GetBuffer().IsDelimiter(c))
						Close(true);
					// While the detail popup shows but its input box lacks focus, typed characters
					// are also sent to that box.
					if (detailPopup != null && detailPopup.Visible && !detailPopup.Content.GetInputBox().Focused)
						DisplayHelper.SendMessage(detailPopup.Content.GetInputBox().Handle, m.Msg, m.WParam, m.LParam);
				}
			}
			return base.ProcessKeyPreview(ref m);
		}
		/// <summary>
		/// Обновляет форму.
		/// </summary>
		protected override void OnActivated()
		{
			if (AutoDismiss)
			{
				// Height is capped by LineSpacing rows here. Width adds image width and the
				// vertical scroll bar width. Both are held to minimums.
				int height = ListControl.ItemHeight * Math.Min(ListControl.Items.Count, Defaults.LineSpacing) + Defaults.SecondaryPairCount;
				int width = ListControl.TotalWidth + Defaults.PairCount * 4;
				if (ListControl.Images != null)
					width += ListControl.Images.ImageSize.Width + Defaults.PairCount;
				width += DisplayHelper.GetScrollBarWidth(false);
				ClientSize = new Size(Math.Max(width, Defaults.MinSplitterWidth), Math.Max(height, Defaults.MinPanelWidth));
			}
		}
		/// <summary>
		/// Открывает форму.
		/// </summary>
		/// <param name="location">Местоположение окна.</param>
		protected override void ShowCore(Point location)
		{
			// The filter is cleared first so view rows map back to source data indexes.
			FilterText = string.Empty;
			ListControl.Images = Source != null && Source.Images() != null ? Source.Images() : Images;
			// Sorting can move rows. The fast path checks the same row, else rows are searched for
			// the source's data index.
			if (Source != null && Source.SelectedIndex() >= 0)
				if (ListControl.GetDataIndex(Source.SelectedIndex()) == Source.SelectedIndex())
					ListControl.SelectedIndex = Source.SelectedIndex();
				else
				{
					for (int iOuter = 0; iOuter < ListControl.Items.Count; iOuter++)
						if (ListControl.GetDataIndex(iOuter) == Source.SelectedIndex())
						{
							ListControl.SelectedIndex = iOuter;
							break;
						}
				}
			else
				ListControl.SelectedIndex = -1;
			// The flag stays true for the whole show and is reset in finally, even if showing
			// throws.
			isProcessing = true;
			try
			{
				// This may shift location.X to line up with the detail input box, so it must run
				// before base.ShowCore.
				PositionDetail(ref location);
				ResetRefreshCycle();
				base.ShowCore(location);
				// Focus goes to the detail popup after showing, so typing lands in its input box.
				if (detailPopup != null && detailPopup.Visible)
					detailPopup.Focus();
			}
			finally
			{
				isProcessing = false;
			}
		}
		/// <summary>
		/// Возращает элемент управления для отображения элементов.
		/// </summary>
		/// <returns>Элемент управления.</returns>
		protected override Control CreateListControl()
		{
			ListBox b = new SyntaxListBox();
			b.SelectedIndexChanged += new EventHandler(OnSelectionChanged);
			b.MouseWheel += new MouseEventHandler(OnListMouseWheel);
			b.KeyDown += new KeyEventHandler(OnListKeyDown);
			return b;
		}
		/// <summary>
		/// Скрывает содержимое формы и всплывающие окна.
		/// </summary>
		protected override void HideContent()
		{
			base.HideContent();
			HideHint();
			HideDetail();
		}
		/// <summary>
		/// Скрывает вложенное окно.
		/// </summary>
		protected virtual void HideHint()
		{
			if (hintPopup != null)
				hintPopup.Visible = false;
		}
		/// <summary>
		/// Скрывает всплывающую подсказку.
		/// </summary>
		protected virtual void HideDetail()
		{
			if (detailPopup != null)
				detailPopup.Visible = false;
		}
		/// <summary>
		/// Обновляет состояние всплывающей подсказки.
		/// </summary>
		protected virtual void ResetRefreshCycle()
		{
			HideHint();
			// Turning the timer off then on restarts the interval. The hint shows only once
			// selection stays put for one interval.
			RefreshTimer.Enabled = false;
			RefreshTimer.Enabled = true;
		}
		/// <summary>
		/// Заполняет окно описания для текущего списка.
		/// </summary>
		/// <param name="location">Местоположение, горизонтальная координата которого уточняется.</param>
		/// <returns>Истина - если у списка есть описание.</returns>
		protected virtual bool ShowDetailAt(ref Point location)
		{
			// A null or empty description hides the detail popup.
			if (Source != null && (object)Source.Description != null && Source.Description != string.Empty)
			{
				DetailPopup popup = DetailPopupView;
				popup.Source = Source;
				popup.Caption = Source.Description;
				popup.CaptionFormat = Source.DescriptionFormat;
				popup.InputText = string.Empty;
				location.X = popup.Location.X + popup.Content.GetInputBox().Left;
				return true;
			}
			HideDetail();
			return false;
		}
		/// <summary>
		/// Показывает окно описания над заданной точкой.
		/// </summary>
		/// <param name="location">Местоположение формы.</param>
		protected virtual void PositionDetail(ref Point location)
		{
			if (Source != null && (object)Source.Description != null && Source.Description != string.Empty)
			{
				DetailPopup popup = DetailPopupView;
				// The popup is shown one popup-height above the list first, so ShowDetailAt reads
				// its final Location.
				popup.Show(new Point(location.X, location.Y - popup.Height));
				ShowDetailAt(ref location);
			}
		}
		/// <summary>
		/// Показывает подсказку для элемента с заданным индексом.
		/// </summary>
		/// <param name="index">Индекс элемента.</param>
		protected virtual void ShowHintForItem(int index)
		{
			if (Visible && index >= 0 && Source != null && Source.HasHints && index < Source.Count)
			{
				// Hints are indexed by data index, not view row, because the tick passes
				// GetSelectedDataIndex. An empty hint shows nothing.
				string hint = Source.Hints[index];
				if (hint != string.Empty)
				{
					HintPopup popup = HintPopupView;
					IItemCollection lines = popup.Source;
					lines.TextStyle = Source.TextStyle;
					// The line list is detached while it is refilled, then reattached and Reset so
					// the popup picks up the new text.
					popup.Source = null;
					((StringValueList)lines).SetValue(hint);
					popup.Source = lines;
					popup.Reset();
					// The hint sits at the form's right edge, level with the selected row.
					// Selected row 12, top row 10 and item height 16 give y = 32.
					Point location = PointToScreen(new Point(Width, (ListControl.SelectedIndex - ListControl.TopIndex) * ListControl.ItemHeight));
					popup.ClampToScreen(ref location);
					Rectangle bounds = new Rectangle(location.X, location.Y, popup.Width, popup.Height);
					// If the clamped hint still overlaps this form, it moves to the form's left
					// side.
					bounds.Intersect(Bounds);
					if (!bounds.IsEmpty)
						location.X = Left - popup.Width;
					popup.Show(location);
				}
				return;
			}
			HideHint();
		}
		/// <summary>
		/// Возвращает индекс выбранного элемента данных.
		/// </summary>
		/// <returns>Индекс элемента.</returns>
		protected override int GetSelectedIndex()
		{
			return ListControl.GetSelectedDataIndex();
		}
		/// <summary>
		/// Определяет, нужно ли поглотить нажатие, и обновляет выбор по набранному тексту.
		/// </summary>
		/// <returns>Истина - если набранный текст найден.</returns>
		protected internal override bool ShouldSwallowKey()
		{
			if (Source == null)
				return false;
			string text = null;
			if (detailPopup != null && detailPopup.Visible)
				text = detailPopup.Caption;
			else
			{
				SyntaxEditor editor = GetEditorHost();
				if (editor != null)
				{
					Point position = editor.GetCaretPosition();
					// Text counts only when the caret is on the start line and past MinPosition.
					// Otherwise it stays null and the selection or filter is cleared.
					if (position.Y == MinPosition.Y)
						if (position.X > MinPosition.X)
						{
							text = editor.GetBuffer().GetLineText(position.Y);
							if (MinPosition.X < text.Length)
								text = position.X < text.Length ? text.Substring(MinPosition.X, position.X - MinPosition.X) : text.Substring(MinPosition.X);
						}
				}
			}
			if ((object)text != null)
				if (FilterActive)
					FilterText = text.Trim();
				else
				{
					int index = IndexOf(text);
					if (index >= 0)
						ListControl.SelectedIndex = index;
					else
						ListControl.SelectedIndex = -1;
				}
			else if (FilterActive)
				FilterText = string.Empty;
			else
				ListControl.SelectedIndex = -1;
			// True only when typed text was found to match against.
			return (object)text != null;
		}
		/// <summary>
		/// Вызывается при смене источника элементов.
		/// </summary>
		/// <param name="source">Новый источник.</param>
		protected override void OnSourceChanged(IItemCollection source)
		{
			// Sorting applies only with more than one item, even when SortItems is true.
			ListControl.Sorted = sortItems && source != null && source.Count > 1;
			ListControl.Document = source;
			ListControl.Images = source != null && source.Images() != null ? source.Images() : Images;
			HideHint();
			Point location = Location;
			// The form moves only when the new source has a description.
			if (ShowDetailAt(ref location))
				Location = location;
		}

		#endregion

		#region Методы событий

		/// <summary>
		/// Вызывается для обновления всплывающей подсказки.
		/// </summary>
		/// <param name="sender">Объект, инициировавший событие.</param>
		/// <param name="e">Аргумент события.</param>
		protected virtual void OnRefreshTick(object sender, EventArgs e)
		{
			ShowHintForItem(ListControl.GetSelectedDataIndex());
			RefreshTimer.Enabled = false;
		}
		/// <summary>
		/// Вызывается при смене выбранного элемента.
		/// </summary>
		/// <param name="sender">Объект, инициировавший событие.</param>
		/// <param name="e">Аргумент события.</param>
		protected virtual void OnSelectionChanged(object sender, EventArgs e)
		{
			ResetRefreshCycle();
		}
		/// <summary>
		/// Вызывается при нажатии клавиши в списке.
		/// </summary>
		/// <param name="sender">Объект, инициировавший событие.</param>
		/// <param name="e">Аргумент события.</param>
		protected virtual void OnListKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Space && (KeyActions & PopupOptions.ShowOnTyping) != 0)
				e.Handled = true;
		}
		/// <summary>
		/// Вызывается при прокрутке списка колесом мыши.
		/// </summary>
		/// <param name="sender">Объект, инициировавший событие.</param>
		/// <param name="e">Аргумент события.</param>
		protected virtual void OnListMouseWheel(object sender, MouseEventArgs e)
		{
			HideHint();
		}
		/// <summary>
		/// Вызывается при вводе символа в поле окна описания.
		/// </summary>
		/// <param name="sender">Объект, инициировавший событие.</param>
		/// <param name="e">Аргумент события.</param>
		protected virtual void OnEditorKeyPress(object sender, KeyPressEventArgs e)
		{
			// Backspace at the very start of the input box steps up to the parent list and
			// restores its selection. It is marked handled even without a parent.
			if (e.KeyChar == '\b' && sender is TextBox && ((TextBox)sender).SelectionStart == 0)
			{
				if (Source.Parent != null)
				{
					Source = Source.Parent;
					ListControl.SelectedIndex = Source.SelectedIndex();
				}
				e.Handled = true;
			}
		}
		/// <summary>
		/// Вызывается при нажатии кнопки окна описания.
		/// </summary>
		/// <param name="sender">Объект, инициировавший событие.</param>
		/// <param name="e">Аргумент события.</param>
		protected virtual void OnDetailClick(object sender, EventArgs e)
		{
			if (Source.Parent != null)
			{
				Source = Source.Parent;
				ListControl.SelectedIndex = Source.SelectedIndex();
			}
		}
		/// <summary>
		/// Вызывается при изменении содержимого списка.
		/// </summary>
		/// <param name="sender">Объект, инициировавший событие.</param>
		/// <param name="e">Аргумент события.</param>
		protected void OnResizeRequested(object sender, EventArgs e)
		{
			// OnActivated sets width, then UpdateSize sets height from MaxVisibleItems.
			OnActivated();
			UpdateSize();
		}

		#endregion

		#region Открытые методы

		/// <summary>
		/// Перестраивает список.
		/// </summary>
		public override void Reset()
		{
			ListControl.Rebuild();
		}
		/// <summary>
		/// Очищает список стилей.
		/// </summary>
		public void ClearSelection()
		{
			ListControl.ClearStyles();
		}
		/// <summary>
		/// Добавляет стиль в список.
		/// </summary>
		/// <returns>Добавленный стиль.</returns>
		public IStyle GetSelectedItem()
		{
			return ListControl.AddStyle();
		}
		/// <summary>
		/// Вставляет стиль в список.
		/// </summary>
		/// <param name="index">Индекс.</param>
		/// <returns>Вставленный стиль.</returns>
		public IStyle GetItemAt(int index)
		{
			return ListControl.InsertStyle(index);
		}
		/// <summary>
		/// Удаляет стиль из списка.
		/// </summary>
		/// <param name="index">Индекс.</param>
		public void SetTopIndex(int index)
		{
			ListControl.RemoveStyle(index);
		}
		/// <summary>
		/// Делает форму изменяемой по размеру.
		/// </summary>
		public override void MakeToolWindow()
		{
			Sizable = true;
		}
		/// <summary>
		/// Восстанавливает число видимых элементов по умолчанию.
		/// </summary>
		public virtual void ResetMaxVisibleItems()
		{
			MaxVisibleItems = Defaults.IndentWidth;
		}
		/// <summary>
		/// Возвращает копию списка стилей.
		/// </summary>
		/// <returns>Массив стилей.</returns>
		public IStyle[] GetItems()
		{
			IStyle[] items = new IStyle[ListControl.StyleCount];
			((StyleList)ListControl.Styles).CopyTo(items);
			return items;
		}

		#endregion

		#region Свойства

		/// <summary>
		/// Список элементов.
		/// </summary>
		protected internal SyntaxListBox ListControl
		{
			get { return (SyntaxListBox)ContentControl; }
		}
		/// <summary>
		/// Таймер обновления подсказки.
		/// </summary>
		protected internal Timer RefreshTimer
		{
			get
			{
				if (refreshTimer == null)
				{
					refreshTimer = new Timer();
					refreshTimer.Enabled = false;
					refreshTimer.Interval = SnippetStrings.RefreshInterval;
					refreshTimer.Tick += new EventHandler(OnRefreshTick);
				}
				return refreshTimer;
			}
		}
		/// <summary>
		/// Окно подсказки элемента.
		/// </summary>
		protected internal virtual HintPopup HintPopupView
		{
			get
			{
				if (hintPopup == null)
				{
					hintPopup = new HintPopup(GetEditorHost());
					// The hint popup is disabled so it takes no input, and it does not close on
					// outside clicks.
					hintPopup.Enabled = false;
					hintPopup.Source = new StringValueList();
					HintPopup popup = hintPopup;
					popup.KeyActions = popup.KeyActions & (PopupOptions)(~PopupOptions.CloseOnClickOutside);
				}
				return hintPopup;
			}
		}
		/// <summary>
		/// Окно описания списка.
		/// </summary>
		protected internal virtual DetailPopup DetailPopupView
		{
			get
			{
				if (detailPopup == null)
				{
					detailPopup = new DetailPopup(GetEditorHost(), this);
					// Handlers are attached once, when the popup is first created.
					detailPopup.Content.GetInputBox().KeyPress += new KeyPressEventHandler(OnEditorKeyPress);
					detailPopup.Content.GetInputBox().LostFocus += new EventHandler(OnLostFocus);
					detailPopup.Content.GetUnderlineLabel().Click += new EventHandler(OnDetailClick);
				}
				return detailPopup;
			}
		}
		/// <summary>
		/// Максимальное число видимых элементов.
		/// </summary>
		public int MaxVisibleItems
		{
			get { return maxVisibleItems; }
			set
			{
				// Resizing happens only on a real change.
				if (maxVisibleItems != value)
				{
					maxVisibleItems = value;
					UpdateSize();
				}
			}
		}
		/// <summary>
		/// Включена ли фильтрация.
		/// </summary>
		public bool FilterActive
		{
			get { return ListControl.FilterEnabled; }
			set { ListControl.FilterEnabled = value; }
		}
		/// <summary>
		/// Текст фильтра.
		/// </summary>
		public string FilterText
		{
			get { return ListControl.FilterText; }
			set { ListControl.FilterText = value; }
		}
		/// <summary>
		/// Сортировать ли элементы.
		/// </summary>
		public bool SortItems
		{
			get { return sortItems; }
			set
			{
				sortItems = value;
				ListControl.Sorted = value;
			}
		}
		/// <summary>
		/// Событие смены выбранного элемента.
		/// </summary>
		public event EventHandler SelectionChanged
		{
			add { ListControl.SelectedIndexChanged += value; }
			remove { ListControl.SelectedIndexChanged -= value; }
		}

		#endregion

		#region PaintSurface

		bool PaintSurface.CanFocus
		{
			get { return CanFocus; }
		}
		bool PaintSurface.Visible
		{
			get { return Visible; }
			set { Visible = value; }
		}
		Point PaintSurface.Location
		{
			get { return Location; }
			set { Location = value; }
		}
		int PaintSurface.Left
		{
			get { return Left; }
			set { Left = value; }
		}
		int PaintSurface.Top
		{
			get { return Top; }
			set { Top = value; }
		}
		int PaintSurface.Width
		{
			get { return Width; }
			set { Width = value; }
		}
		int PaintSurface.Height
		{
			get { return Height; }
			set { Height = value; }
		}
		Rectangle PaintSurface.Bounds
		{
			set { Bounds = value; }
		}
		Rectangle PaintSurface.ClientRectangle
		{
			get { return ClientRectangle; }
		}
		Control PaintSurface.Parent
		{
			get { return Parent; }
			set { Parent = value; }
		}
		bool PaintSurface.Enabled
		{
			get { return Enabled; }
		}
		bool PaintSurface.IsHandleCreated
		{
			get { return IsHandleCreated; }
		}
		event EventHandler PaintSurface.Click
		{
			add { Click += value; }
			remove { Click -= value; }
		}

		#endregion
	}
	#endregion
}
