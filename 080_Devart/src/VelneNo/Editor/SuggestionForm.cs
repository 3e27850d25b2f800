/*
 * Provides a top-level popup window attached to an editor control, hosting a list control that
 * subclasses supply through CreateListControl. Show raises the opening events and may clamp the
 * position to the screen. It then registers with SuggestionPopupTracker and shows the form,
 * remembering which control to refocus. While open, key messages are previewed: keys enabled in
 * KeyActions close the popup, and other messages are forwarded to the editor before the caret is
 * checked against MinPosition and MaxPosition. Close, RequestClose and focus loss all end in
 * Dismiss, which reports the chosen item through OnDismissing and hides the form unless a handler
 * marks the arguments changed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Syntax;
using VelneNo.Editor;

namespace VelneNo.Editor;

[ToolboxItem(false)]
[DesignTimeVisible(false)]
internal class SuggestionForm : Form, ISuggestionSource, PaintSurface
{
	private ImageList images;

	private bool sizable;

	private IItemCollection source;

	private bool autoDismiss;

	private PopupOptions keyActions;

	/// <summary>
	/// Caret bounds checked by IsCaretInRange; a negative Y switches that bound off.
	/// </summary>
	private Point minPosition;

	private Point maxPosition;

	private Point lastPosition;

	private Control anchorControl;

	private Control contentControl;

	/// <summary>
	/// Control that had focus when the popup was shown; Dismiss gives focus back to it when asked.
	/// </summary>
	private Control focusTarget;

	/// <summary>
	/// True while Show runs, so focus changes caused by showing do not dismiss the popup.
	/// </summary>
	protected internal bool isProcessing;

	public event VelneNo.Syntax.by Dismissing;

	public event VelneNo.Syntax.ListOpeningEventHandler Opening;

	public event db MessageReceived;

	public SuggestionForm(SyntaxEditor editor)
	{
		anchorControl = editor;
		minPosition = new Point(0, 0);
		maxPosition = new Point(0, 0);
		lastPosition = new Point(0, 0);
		autoDismiss = true;
		keyActions = Defaults.DefaultTokenKinds;
		// Minimum size is two pixels more than the font height in each direction.
		base.MinimumSize = new Size(Font.Height + 2, Font.Height + 2);
		SizeGripStyle = SizeGripStyle.Hide;
		StartPosition = FormStartPosition.Manual;
		FormBorderStyle = FormBorderStyle.FixedSingle;
		base.Width = 200;
		base.Height = 200;
		ShowInTaskbar = false;
		ControlBox = false;
		Owner = FindParentForm(editor);
		BackColor = Palette.h;
		SetStyle(ControlStyles.ResizeRedraw, value: true);
		base.TopLevel = true;
		DoubleClick += OnDoubleClick;
		Click += OnClick;
		LostFocus += OnLostFocus;
		// The base CreateListControl returns null, and the event wiring below needs a control, so
		// subclasses must return one.
		contentControl = CreateListControl();
		contentControl.DoubleClick += OnDoubleClick;
		contentControl.Click += OnClick;
		contentControl.LostFocus += OnLostFocus;
		Controls.Clear();
		Controls.Add(contentControl);
		contentControl.Dock = DockStyle.Fill;
		OnActivated();
	}

	~SuggestionForm()
	{
		contentControl.DoubleClick -= OnDoubleClick;
		contentControl.Click -= OnClick;
		contentControl.LostFocus -= OnLostFocus;
		Owner = null;
	}

	/// <summary>
	/// Walks up the parent chain and returns the first Form found, or null if there is none.
	/// </summary>
	private Form FindParentForm(Control control)
	{
		while (control != null)
		{
			if (control is Form)
			{
				return (Form)control;
			}
			control = control.Parent;
		}
		return null;
	}

	/// <summary>
	/// Compares row (Y) first, then column (X). E.g. with minPosition (X 5, Y 10), a caret at (3,
	/// 10) is out of range while (3, 11) is in. With no editor the result is true.
	/// </summary>
	private bool IsCaretInRange()
	{
		bool inRange = true;
		SyntaxEditor editor = GetEditorHost();
		if (editor != null)
		{
			Point caret = editor.GetCaretPosition();
			if (minPosition.Y >= 0)
			{
				inRange = caret.Y > minPosition.Y || (caret.Y == minPosition.Y && !(caret.X < minPosition.X));
			}
			if (inRange && maxPosition.Y >= 0)
			{
				inRange = caret.Y < maxPosition.Y || (caret.Y == maxPosition.Y && !(caret.X > maxPosition.X));
			}
		}
		return inRange;
	}

	protected internal void ClampToScreen(ref Point position)
	{
		Rectangle workingArea = Screen.GetWorkingArea(position);
		Rectangle bounds = new Rectangle(position, Bounds.Size);
		// Horizontal overflow is shifted back inside. If the top is above the screen, the form is
		// moved to the top and the bottom check is skipped.
		if (!workingArea.Contains(bounds))
		{
			if (bounds.X < workingArea.Left)
			{
				position.X = workingArea.Left;
			}
			else if (bounds.Right > workingArea.Right)
			{
				position.X = workingArea.Right - bounds.Width;
			}
			if (bounds.Y < workingArea.Top)
			{
				position.Y = workingArea.Top;
				return;
			}
			if (bounds.Bottom > workingArea.Bottom)
			{
				EditorHost2 host = GetEditorHost();
				int lineHeight = ((host != null) ? host.apd().ak() : FontHeight);
				// Flips the popup above the anchor line. E.g. Y 900, height 200, line height 16,
				// working bottom 1000 gives min(684, 800) = 684.
				position.Y = Math.Min(position.Y - bounds.Height - lineHeight, workingArea.Bottom - bounds.Height);
			}
		}
	}

	protected internal virtual void OnBeforeShow()
	{
	}

	protected internal virtual bool ContainsControl(Control control)
	{
		if (control != null)
		{
			return Contains(control);
		}
		return false;
	}

	protected internal virtual void UpdateAnchorPoint(int x1, int y1, int x2, int y2)
	{
		if (Visible)
		{
			// Only while visible; the four coordinates and maxPosition go to GeometryHelper.a.
			GeometryHelper.a(x1, y1, x2, y2, ref maxPosition, true);
		}
	}

	protected SyntaxEditor GetEditorHost()
	{
		if (!(anchorControl is SyntaxEditor))
		{
			return null;
		}
		return (SyntaxEditor)anchorControl;
	}

	protected virtual void OnActivated()
	{
	}

	protected virtual void OnSourceChanged(IItemCollection value)
	{
	}

	protected virtual bool HandleMessage(ref Message message)
	{
		// Reports the subscribers' Handled value, or false when nobody subscribed.
		if (MessageReceived != null)
		{
			MessageEventArgs args = new MessageEventArgs(message);
			MessageReceived(this, args);
			return args.Handled;
		}
		return false;
	}

	protected virtual bool HasFocus()
	{
		return ContentControl.Focused;
	}

	protected virtual bool IsFocusWithin()
	{
		return SuggestionPopupTracker.c((ISuggestionSource)this);
	}

	protected virtual void ForwardMessage(ref Message message)
	{
		SyntaxEditor editor = GetEditorHost();
		if (editor != null)
		{
			editor.a(ref message);
		}
	}

	protected void OnLostFocus(object sender, EventArgs e)
	{
		// Ignored during Show. The popup is dismissed without restoring focus, since focus has
		// already gone somewhere else.
		if (!isProcessing && IsFocusWithin())
		{
			Dismiss(false, false);
		}
	}

	protected void OnClick(object sender, EventArgs e)
	{
		// A click accepts and closes only when bit f is set; a double-click uses bit g the same
		// way.
		if ((KeyActions & PopupOptions.f) != 0)
		{
			Close(true);
		}
	}

	protected virtual Control CreateListControl()
	{
		return null;
	}

	protected virtual int GetSelectedIndex()
	{
		return -1;
	}

	protected void OnDoubleClick(object sender, EventArgs e)
	{
		if ((KeyActions & PopupOptions.g) != 0)
		{
			Close(true);
		}
	}

	protected override bool ProcessKeyPreview(ref Message m)
	{
		Keys key = Keys.None;
		// 256 and 260 are WM_KEYDOWN and WM_SYSKEYDOWN; the low 16 bits of wParam carry the
		// virtual key. Escape closes and rejects, while Return, Tab and Space close and accept,
		// each when its KeyActions bit is set; the key is then consumed.
		if (m.Msg == 256 || m.Msg == 260)
		{
			key = (Keys)(m.WParam.ToInt32() & 0xFFFF);
			switch (key)
			{
			case Keys.Return:
				if ((KeyActions & PopupOptions.c) != 0)
				{
					Close(true);
					return true;
				}
				break;
			case Keys.Escape:
				if ((KeyActions & PopupOptions.b) != 0)
				{
					Close(false);
					return true;
				}
				break;
			case Keys.Tab:
				if ((KeyActions & PopupOptions.k) != 0)
				{
					Close(true);
					return true;
				}
				break;
			case Keys.Space:
				if ((KeyActions & PopupOptions.l) != 0)
				{
					Close(true);
					return true;
				}
				break;
			}
		}
		// 258 is WM_CHAR; a space character also closes and is consumed, so it never reaches the
		// editor.
		if (m.Msg == 258 && m.WParam.ToInt32() == 32 && (KeyActions & PopupOptions.l) != 0)
		{
			Close(true);
			return true;
		}
		// Every other message goes to the editor first, and the caret is then checked, so typing
		// outside the range closes the popup.
		ForwardMessage(ref m);
		DismissIfOutside();
		// A typed character other than Escape (27) or Enter (13), or a Backspace keydown, is
		// consumed if ShouldSwallowKey agrees; the base never does.
		if (((m.Msg == 258 && m.WParam.ToInt32() != 27 && m.WParam.ToInt32() != 13) || key == Keys.Back) && ShouldSwallowKey())
		{
			return true;
		}
		return base.ProcessKeyPreview(ref m);
	}

	protected virtual void DismissIfOutside()
	{
		// Bit i turns the caret range check off entirely.
		if ((KeyActions & PopupOptions.i) == 0 && !IsCaretInRange())
		{
			Close(false);
		}
	}

	protected virtual void ShowCore(Point position)
	{
		focusTarget = null;
		if (anchorControl is SyntaxEditor)
		{
			// The editor's a call may supply a control through focusTarget. When the editor is
			// focused, or that call returns true without supplying one, the editor itself is used.
			if ((anchorControl.Focused || ((SyntaxEditor)anchorControl).a(out focusTarget)) && focusTarget == null)
			{
				focusTarget = anchorControl;
			}
		}
		else if (anchorControl != null && anchorControl.Focused)
		{
			focusTarget = anchorControl;
		}
		else
		{
			focusTarget = null;
		}
		Location = position;
		DisplayHelper.b(Handle, position.X, position.Y, Width, Height);
		Visible = true;
		// Moves focus into the list so key previews run through this form.
		if (contentControl.CanFocus)
		{
			contentControl.Focus();
		}
	}

	protected virtual void HideContent()
	{
		Visible = false;
	}

	protected override void WndProc(ref Message m)
	{
		// 1025 is WM_USER + 1, the message RequestClose sends; a non-zero wParam means accept.
		// Focus is not restored on this path.
		if (m.Msg == 1025)
		{
			Dismiss(m.WParam != IntPtr.Zero, false);
		}
		base.WndProc(ref m);
	}

	protected override CreateParams CreateParams
	{
		get
		{
			// WS_POPUP, added to the base window styles.
			uint popupStyle = 2147483648u;
			CreateParams createParams = base.CreateParams;
			createParams.Style |= (int)popupStyle;
			return createParams;
		}
	}

	protected virtual void OnOpening(VelneNo.Syntax.ListOpeningEventArgs args)
	{
		if (Opening != null)
		{
			Opening(this, args);
		}
	}

	protected virtual void OnDismissing(ValueChangedEventArgs args)
	{
		// The Source gets the first chance to handle the result. If it reports the args enabled
		// and changed, Source is replaced by args.item and Dismissing is not raised.
		if (Source != null)
		{
			((ItemCollection)Source).RaiseItemChanged(this, args);
			if (args.isEnabled && args.isChanged)
			{
				Source = args.item;
				return;
			}
		}
		if (Dismissing != null)
		{
			Dismissing(this, args);
		}
	}

	protected internal virtual bool ShouldSwallowKey()
	{
		return false;
	}

	protected internal virtual void OnMouseOutside(object sender, EventArgs e)
	{
		// Acts only while visible and with bit d set.
		if (!Visible || (KeyActions & PopupOptions.d) == 0)
		{
			return;
		}
		// The anchor's bounds are converted to screen coordinates through its parent. If the mouse
		// is over the anchor, the popup stays when the sender is another control or the mouse is
		// also over the popup. Any other case requests a close.
		if (anchorControl != null && (anchorControl.Parent != null ? anchorControl.Parent.RectangleToScreen(anchorControl.Bounds) : anchorControl.Bounds).Contains(Control.MousePosition))
		{
			if (sender != anchorControl)
			{
				return;
			}
			if (Bounds.Contains(Control.MousePosition))
			{
				return;
			}
		}
		RequestClose(false);
	}

	public virtual void Reset()
	{
	}

	public virtual void RequestClose(bool accept)
	{
		// With a window handle, message 1025 is sent via DisplayHelper.b and turned into Dismiss
		// by WndProc; without one, Close runs directly.
		if (IsHandleCreated)
		{
			DisplayHelper.b(Handle, 1025, accept ? new IntPtr(1) : IntPtr.Zero, IntPtr.Zero);
		}
		else
		{
			Close(accept);
		}
	}

	public virtual void Close(bool accept)
	{
		Dismiss(accept, true);
	}

	public virtual void Dismiss(bool accept, bool restoreFocus)
	{
		// Does nothing when already hidden, so repeated closes are harmless.
		if (!Visible)
		{
			return;
		}
		if (Source != null)
		{
			Source.SetSelectedIndex(GetSelectedIndex());
		}
		ValueChangedEventArgs args = new ValueChangedEventArgs(accept, Source);
		args.isVisible = Source != null && Source.IsEnabled();
		// Text is the selected item's name only when the index is within Count. E.g. Count 3 with
		// index 3 gives an empty string.
		args.text = ((Source != null && Source.GetSubItemCount() != 0 && Source.SelectedIndex() >= 0 && Source.SelectedIndex() < Source.Count) ? Source.GetItemName(Source.SelectedIndex()) : string.Empty);
		OnDismissing(args);
		// A handler that sets isChanged keeps the popup open and registered with the tracker.
		if (!args.isChanged)
		{
			SuggestionPopupTracker.b((ISuggestionSource)this);
			HideContent();
			if (restoreFocus && focusTarget != null && focusTarget.CanFocus)
			{
				focusTarget.Focus();
			}
		}
	}

	public void ShowAtMouse()
	{
		Show(Control.MousePosition);
	}

	public virtual void ShowAtCoordinates(int x, int y)
	{
		Show(new Point(x, y));
	}

	public void Show(Point position)
	{
		if (Source != null)
		{
			ItemCollection items = Source as ItemCollection;
			VelneNo.Syntax.ListOpeningEventArgs args = new VelneNo.Syntax.ListOpeningEventArgs(Source);
			items.RaiseItemSelected(this, args);
			OnOpening(args);
			// A handler clearing args.b cancels the showing before anything is changed.
			if (!args.b)
			{
				return;
			}
		}
		isProcessing = true;
		try
		{
			// Bit 0x40 of the key actions turns on clamping to the working area.
			if (((int)keyActions & 0x40) > 0)
			{
				ClampToScreen(ref position);
			}
			// Calls tracker b, the same call Dismiss makes when hiding, before a, then shows.
			SuggestionPopupTracker.b((ISuggestionSource)this);
			SuggestionPopupTracker.a((ISuggestionSource)this);
			ShowCore(position);
		}
		finally
		{
			isProcessing = false;
		}
	}

	public virtual bool IsActiveWindow()
	{
		if (!Focused)
		{
			return contentControl.Focused;
		}
		return true;
	}

	public new virtual void Activate()
	{
		// Goes through AutoDismiss, so OnActivated runs only when the value changes from false to
		// true.
		AutoDismiss = true;
	}

	public virtual void ResetKeyBehavior()
	{
		KeyActions = Defaults.DefaultTokenKinds;
	}

	public virtual void MakeToolWindow()
	{
		Sizable = false;
	}

	public IItemCollection Source
	{
		get
		{
			return source;
		}
		set
		{
			// Setting the same collection again raises no OnSourceChanged.
			if (source != value)
			{
				source = value;
				OnSourceChanged(value);
			}
		}
	}

	public bool AutoDismiss
	{
		get
		{
			return autoDismiss;
		}
		set
		{
			if (autoDismiss != value)
			{
				autoDismiss = value;
				if (value)
				{
					OnActivated();
				}
			}
		}
	}

	public ImageList Images
	{
		get
		{
			return images;
		}
		set
		{
			images = value;
		}
	}

	public PopupOptions KeyActions
	{
		get
		{
			return keyActions;
		}
		set
		{
			keyActions = value;
		}
	}

	public bool Sizable
	{
		get
		{
			return sizable;
		}
		set
		{
			if (sizable != value)
			{
				sizable = value;
				if (value)
				{
					FormBorderStyle = FormBorderStyle.Sizable;
				}
				else
				{
					// Turning sizing off gives a tool-window border, not the FixedSingle border
					// set by the constructor.
					FormBorderStyle = FormBorderStyle.FixedToolWindow;
				}
			}
		}
	}

	public Control AnchorControl
	{
		get
		{
			return anchorControl;
		}
		set
		{
			anchorControl = value;
		}
	}

	public Control ContentControl
	{
		get
		{
			return contentControl;
		}
	}

	public Point MinPosition
	{
		get
		{
			return minPosition;
		}
		set
		{
			minPosition = value;
		}
	}

	public Point MaxPosition
	{
		get
		{
			return maxPosition;
		}
		set
		{
			maxPosition = value;
		}
	}

	public Point LastPosition
	{
		get
		{
			return lastPosition;
		}
		set
		{
			lastPosition = value;
		}
	}

	/// <summary>
	/// The PaintSurface members forward straight to the matching Form members.
	/// </summary>
	void PaintSurface.Invalidate()
	{
		Invalidate();
	}

	void PaintSurface.Invalidate(Rectangle rect)
	{
		Invalidate(rect);
	}

	void PaintSurface.Update()
	{
		Update();
	}

	Point PaintSurface.PointToClient(Point point)
	{
		return PointToClient(point);
	}

	Point PaintSurface.PointToScreen(Point point)
	{
		return PointToScreen(point);
	}

	bool PaintSurface.Focus()
	{
		return Focus();
	}

	bool PaintSurface.CanFocus
	{
		get
		{
			return CanFocus;
		}
	}

	bool PaintSurface.Visible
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

	Point PaintSurface.Location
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

	int PaintSurface.Left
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

	int PaintSurface.Top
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

	int PaintSurface.Width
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

	int PaintSurface.Height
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

	Rectangle PaintSurface.Bounds
	{
		set
		{
			Bounds = value;
		}
	}

	Rectangle PaintSurface.ClientRectangle
	{
		get
		{
			return ClientRectangle;
		}
	}

	Control PaintSurface.Parent
	{
		get
		{
			return Parent;
		}
		set
		{
			((Form)this).Parent = value;
		}
	}

	bool PaintSurface.Enabled
	{
		get
		{
			return Enabled;
		}
	}

	bool PaintSurface.IsHandleCreated
	{
		get
		{
			return IsHandleCreated;
		}
	}

	event EventHandler PaintSurface.Click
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
