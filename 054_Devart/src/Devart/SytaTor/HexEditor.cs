/*
 * Hosts either a plain text editor or a rich text box and, in hex mode, shows a byte buffer as a
 * hex dump with a one-character highlight that moves between bytes. SetData turns hex mode on
 * through ClearFormatting. That call forces the plain editor, a read-only state and a monospaced
 * draft font, then hands the bytes to a HexFormatter, which builds the dump on a worker thread and
 * whose completion events replace the editor text. m_stPosition holds the current byte and column:
 * GetPosition maps it to a character offset, GetHexOrTextSelection maps a caret offset back, and
 * InternalPositioning applies the result. Key and mouse handlers drive that loop, and the editing
 * members forward to whichever editor is active.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Runtime.Serialization.Formatters;
using Devart.SytaTor.Utils;
using Devart.Shell;
using System.ComponentModel;

namespace Devart.SytaTor
{
	public class HexEditor : Control, IHexEditor
	{
		/// <summary>
		/// Caret state for hex mode. newPos is the byte index and relative its row. addrLen is the
		/// offset of its hex pair within the row, and linePos the offset of its character in the
		/// text column. absolute and m_bytesBeforePos are those two places as offsets into the
		/// whole text. columnPart is true for the hex column, and hPos is true for the first of the
		/// byte's two hex digits.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		protected internal struct PositionHelper
		{
			public int newPos;
			public int linePos;
			public int m_bytesBeforePos;
			public int addrLen;
			public int relative;
			public int absolute;
			public int selLength;
			public bool columnPart;
			public bool hPos;
			
			/// <summary>
			/// Resets to byte 0, first hex digit, hex column, with a one-character highlight;
			/// selLength is set nowhere else here, so every highlight covers one character.
			/// </summary>
			public void Initialize()
			{
				newPos = 0;
				linePos = 0;
				m_bytesBeforePos = 0;
				addrLen = 0;
				relative = 0;
				absolute = 0;
				selLength = 1;
				columnPart = true;
				hPos = true;
			}
		}

		private string m_streamContent;
		private byte[] _streamBytes;
		private PlainTextEditor m_txtEditor;
		private BetterRTF m_rtfEditor;
		private bool m_isRtfTextBox;
		private bool m_bFormatOn;
		private bool m_bPasteTextOnly;
		/// <summary>
		/// Set by PageUp/PageDown so the next selection change is re-mapped to a byte; cleared as
		/// soon as editor_SelectionChanged consumes it.
		/// </summary>
		private bool m_bUserAction;
		/// <summary>
		/// Read-only state actually applied to the active editor; it is copied into the rich text
		/// box when that box is created.
		/// </summary>
		private bool m_readonly;
		private Font _oldFont;
		private Font draftFont;
		private PositionHelper m_stPosition;
		private int _streamLength;
		/// <summary>
		/// Holds the inverse of the public ReadOnly value, so the initial true means ReadOnly
		/// starts false; it is kept while hex mode forces read-only and applied again when hex mode
		/// ends.
		/// </summary>
		private bool m_bReadOnly;
		private HexFormatter _hexFormatter;

		public HexEditor()
		{
			m_bReadOnly = true;
			_hexFormatter = new HexFormatter();
			WinUtils.FixFPU();
			// Monospaced font used while hex mode is on, so every character of the dump has the
			// same width and the columns line up.
			draftFont = new Font("courier", 10f);
			m_txtEditor = new PlainTextEditor();
			m_txtEditor.BorderStyle = EditorBorderStyle.None;
			m_txtEditor.Dock = DockStyle.Fill;
			AcceptTabs = true;
			WordWrap = false;
			_hexFormatter.DataFormatDone += new EventHandler(_hexFormatter_DataFormatDone);
			_hexFormatter.PageFormatDone += new EventHandler(_hexFormatter_PageFormatDone);
			m_txtEditor.TextChanged += new TextChangedEventHandler(m_txtEditor_TextChanged);
			m_txtEditor.KeyDown += new KeyEventHandler(editor_KeyDown);
			m_txtEditor.MouseUp += new MouseEventHandler(Control_MouseUp);
			Controls.Add(m_txtEditor);
		}

		private int SelectionLength
		{
			get 
			{
				if (m_isRtfTextBox)
					return m_rtfEditor.SelectionLength;
				return m_txtEditor.sel.SelLength;
			}
		}
		private bool AutoWordSelection
		{
			get 
			{
				return true;
			}
			set
			{
			}
		}
		private int SelectionStart
		{
			get 
			{
				if (m_isRtfTextBox)
					return m_rtfEditor.SelectionStart;
				return m_txtEditor.sel.SelStart;
			}
			set
			{
				if (m_isRtfTextBox)
					m_rtfEditor.SelectionStart = value;
				else
					m_txtEditor.sel.SelStart = value;
			}
		}
		
		private string InternalText
		{
			get 
			{
				if (m_isRtfTextBox)
					return m_rtfEditor.Text;
				return m_txtEditor.Text;
			}
			set
			{
				if (m_isRtfTextBox)
					m_rtfEditor.Text = value;
				else
				{
					m_txtEditor.Text = value;
					if (value == string.Empty)
						m_txtEditor.SetCarriage(new Point(0,0));
				}
					
			}
		}

		public bool IsEmpty
		{
			get
			{
				if (m_isRtfTextBox)
				{
					if (m_rtfEditor == null)
						return true;
					return m_rtfEditor.TextLength == 0;
				}
				else if (m_txtEditor != null)
				{
					// A plain editor with no lines, or with a single empty line, counts as empty.
					return m_txtEditor.Lines.GetCount() == 1 && m_txtEditor.Lines.GetLine(0).Length == 0 
						|| m_txtEditor.Lines.GetCount() == 0;
				}
				return true;
			}
		}
		
		/// <summary>
		/// Gets or sets a value specifying whether the underlying editor was modified.
		/// </summary>
		public bool Modified
		{
			get
			{
				if (m_isRtfTextBox)
					return m_rtfEditor.Modified;

				return m_txtEditor.Modified;
			}
			set
			{
				if (m_isRtfTextBox)
					m_rtfEditor.Modified  = value;
				else
					m_txtEditor.Modified = value;
			}
		}
		
		/// <summary>
		/// Gets the value specifying whether the control is read-only.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				return !m_bReadOnly;
			}
			set
			{
				// While hex mode is on the editor stays read-only; the stored value is applied
				// later, when ClearFormatting turns hex mode off.
				m_bReadOnly = !value;
				if (!m_bFormatOn)
					Readonly = value;
			}
		}
		
		/// <summary>
		/// Gets or sets whether to allow Copy&Paste comands to paste only plain text.
		/// </summary>
		[Browsable(false),DefaultValue(false)]
		public bool PasteTextOnly
		{
			get { return m_bPasteTextOnly; }
			set { m_bPasteTextOnly = value; }
		}
		
		public string Text
		{
			get
			{
				return InternalText;
			}
			set
			{
				// Assigning text always leaves hex mode first, which stops the formatter and
				// restores the normal font.
				ClearFormatting(false);
				InternalText = value;
			}
		}
		
		public string Rtf
		{
			get
			{
				if (m_rtfEditor == null)
					return string.Empty;
				// Trailing NUL characters are trimmed from the RTF string.
				return m_rtfEditor.Rtf.TrimEnd(new char[] { '\0' });
			}
			set
			{
				m_rtfEditor.Rtf = value;
			}
		}
			
		/// <summary>
		/// Gets the value specifying whether the hex mode is on.
		/// </summary>
		public bool HexMode
		{
			get
			{
				return m_bFormatOn;
			}
			set
			{
				ClearFormatting(value);
			}
		}
		
		/// <summary>
		/// Gets the value specifying whether the RTF text box is used.
		/// </summary>
		public bool RtfMode
		{
			get
			{
				return m_isRtfTextBox;
			}
			set
			{
				// Switching to RTF creates the rich text box on first use, wires it to the same
				// mouse and key handlers as the plain editor and swaps it in as the only child
				// control. Switching back restores the plain editor. No text is copied between the
				// two editors.
				if (!m_isRtfTextBox && value != false)
				{
					if (m_rtfEditor == null)
					{
						m_rtfEditor = new BetterRTF();
						m_rtfEditor.AcceptsTab = true;
						m_rtfEditor.Dock = DockStyle.Fill;
						m_rtfEditor.BorderStyle = BorderStyle.None;

						m_rtfEditor.MouseUp += new MouseEventHandler(Control_MouseUp);
						m_rtfEditor.KeyDown += new KeyEventHandler(editor_KeyDown);
						m_rtfEditor.TextChanged += new EventHandler(m_rtfEditor_TextChanged);

						m_rtfEditor.ReadOnly = m_readonly;
					}
					Controls.Clear();
					Controls.Add(m_rtfEditor);
				}
				else if (m_isRtfTextBox && !value)
				{
					Controls.Clear();
					Controls.Add(m_txtEditor);
				}
				m_isRtfTextBox = value;
			}
		}
		
		public Point Position
		{
			get
			{
				int y, x;
				if (m_isRtfTextBox)
				{
					y = (m_rtfEditor.GetLineFromCharIndex(m_rtfEditor.SelectionStart) + 1)* m_rtfEditor.Font.Height;
					x = m_rtfEditor.GetPositionFromCharIndex(m_rtfEditor.SelectionStart).X;				
				}
				else
				{
					y = (m_txtEditor.sel.Carriage.Top + 1) * m_txtEditor.Font.Height;
					x = m_txtEditor.CarriagePosTxt(m_txtEditor.sel.Carriage.Left, m_txtEditor.sel.Carriage.Top).X;
				}
				return new Point(x, y);
			}
		}
		
		/// <summary>
		/// Saves the editor's contents to file
		/// </summary>
		/// <param name="name"> file name </param>
		public void SaveFile(string name)
		{
			if (m_isRtfTextBox)
				m_rtfEditor.SaveFile(name, RichTextBoxStreamType.RichText);
			else
				m_txtEditor.SaveFile(name);
		}
		
		public void SetData(object data)
		{
			byte[] bytes = data as byte[];

			// Anything other than a byte array is treated as no data, giving an empty stream of
			// length 0.
			m_streamContent = bytes == null ? string.Empty : System.Text.Encoding.Default.GetString(bytes);
			_streamBytes = bytes;
			// Resetting the position before formatting puts the caret on byte 0 when the new dump
			// arrives.
			m_stPosition.Initialize();
			if (bytes != null)
				_streamLength = bytes.Length;
			else
				_streamLength = 0;
			// ClearFormatting stops any running formatter even when hex mode is already on, so the
			// previous job is told to stop before Format starts the new one; the formatter events
			// fill the editor later.
			ClearFormatting(true);
			_hexFormatter.Format(bytes);
		}

		public void UpdateFocus()
		{
			if (m_isRtfTextBox)
				m_rtfEditor.Focus();
			else
			{
				// In hex mode focus lands on byte 0; InternalPositioning ignores this when the
				// stream is empty.
				if (m_bFormatOn)
					InternalPositioning(0);
				else
					m_txtEditor.SetCarriage(Point.Empty);
				m_txtEditor.Focus();
			}
		}

		/// <summary>
		/// Read-only state pushed to the active editor, distinct from the public ReadOnly, which
		/// holds the value to restore after hex mode.
		/// </summary>
		private bool Readonly
		{
			get
			{
				return m_readonly;
			}
			set
			{
				if (m_isRtfTextBox)
					m_rtfEditor.ReadOnly = value;
				else
					m_txtEditor.SetReadOnly(value);
				m_readonly = value;
			}
		}

		private bool WordWrap
		{
			set
			{
				if (m_isRtfTextBox)
					m_rtfEditor.WordWrap = value;
				else
					m_txtEditor.WordWrap = value;
			}
		}

		private bool AcceptTabs
		{
			set
			{
				if (m_isRtfTextBox)
					m_rtfEditor.AcceptsTab = value;
				else
					m_txtEditor.AcceptsTab = value;
			}
		}

		public bool CanCopy
		{
			get
			{
				return SelectionLength > 0;
			}
		}
		
		public bool CanCut
		{
			get
			{
				return !Readonly && SelectionLength > 0;
			}
		}
		
		public bool CanPaste
		{
			get
			{
				// Paste needs a writable editor and clipboard data; with PasteTextOnly set, the
				// data must also offer plain string format.
				bool retVal = !Readonly;
				if (retVal)
				{
					IDataObject clpbrdData = MiscUtils.GetDataFromClipboard();
					retVal = !m_bPasteTextOnly || clpbrdData != null && clpbrdData.GetDataPresent(DataFormats.StringFormat);
					if (clpbrdData == null)
						return false;
				}
				return retVal;
			}
		}
		
		public void Copy()
		{
			if (m_isRtfTextBox)
				m_rtfEditor.Copy();
			else
				m_txtEditor.sel.Copy();
		}
		
		public void Cut()
		{
			if (m_isRtfTextBox)
				m_rtfEditor.Cut();
			else
				m_txtEditor.sel.Cut();
		}
		
		public void Paste()
		{
			if (m_isRtfTextBox)
				m_rtfEditor.Paste();
			else
				m_txtEditor.sel.Paste();
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Handlers are detached before the formatter is disposed; HexFormatter.Dispose
				// stops its worker thread.
				_hexFormatter.DataFormatDone -= new EventHandler(_hexFormatter_DataFormatDone);
				_hexFormatter.PageFormatDone -= new EventHandler(_hexFormatter_PageFormatDone);
				_hexFormatter.Dispose();
				draftFont.Dispose();
			}
			base.Dispose(disposing);        
		}
		
		/// <summary>
		/// Puts a zero-length caret at startPos in whichever editor is active.
		/// </summary>
		private void SetSelection(int startPos)
		{
			if (m_isRtfTextBox)
				m_rtfEditor.Select(startPos, 0);
			else
			{
				m_txtEditor.sel.Clear();
				m_txtEditor.sel.SelStart = startPos;
				m_txtEditor.sel.SelLength = 0;
			}
		}
		
		/// <summary>
		/// Maps m_stPosition.newPos to character offsets in the dump, adding the extra column-gap
		/// width after each ColumnBytesCount bytes. Example with defaults, a 4-digit address and a
		/// two-character line end (row width 74): byte 20 is row 1, index 4. Then addrLen = 6 + 4*3
		/// = 18 and absolute = 74 + 18 = 92, or 93 for the second digit. linePos = 6 + 50 + 4 = 60,
		/// and m_bytesBeforePos = 74 + 60 = 134.
		/// </summary>
		private void GetPosition()
		{
			byte rowWidth = _hexFormatter.RowWidth;

			m_stPosition.relative = (int)Math.Floor((double)m_stPosition.newPos / _hexFormatter.RowBytesCount);
			// maxBytesInRow is the byte's index within its row, not a count of the row's bytes.
			int maxBytesInRow = m_stPosition.newPos % _hexFormatter.RowBytesCount;
			
			m_stPosition.addrLen = _hexFormatter.AddressWidth + _hexFormatter.SpacesAfterAddress;
			int cnt = 0;
			for (; cnt < maxBytesInRow; ) 
			{
				m_stPosition.addrLen += 2 + _hexFormatter.SpacesBetweenBytes;
				if (++cnt % _hexFormatter.ColumnBytesCount == 0)
					m_stPosition.addrLen += _hexFormatter.SpacesBetweenHexCols - _hexFormatter.SpacesBetweenBytes;
			}
			m_stPosition.linePos = _hexFormatter.AddressWidth + _hexFormatter.SpacesAfterAddress + _hexFormatter.HexPartWidth + maxBytesInRow;
			m_stPosition.absolute = rowWidth * m_stPosition.relative + m_stPosition.addrLen + (m_stPosition.hPos ? 0 : 1);
			m_stPosition.m_bytesBeforePos = rowWidth * m_stPosition.relative + m_stPosition.linePos;			
		}
		
		/// <summary>
		/// Reverse of GetPosition: sets newPos, columnPart and usually hPos from the caret offset.
		/// A caret in the address area selects the row's first byte, first digit, in the hex
		/// column.
		/// </summary>
		private void GetHexOrTextSelection()
		{
			byte rowWidth = _hexFormatter.RowWidth;
			m_stPosition.relative = (int)Math.Floor((double)SelectionStart / rowWidth);
			int linePos = SelectionStart % rowWidth;
			if (linePos < _hexFormatter.AddressWidth + _hexFormatter.SpacesAfterAddress)
			{
				m_stPosition.newPos = m_stPosition.relative * _hexFormatter.RowBytesCount;
				m_stPosition.columnPart = true;
				m_stPosition.hPos = true;
				return;
			}
			// In the hex area the loop walks the row's characters. It counts 2 +
			// SpacesBetweenBytes per byte and skips the extra column gap. hPos is true only on a
			// byte's first digit; the trailing space counts with the second. With a 4-digit
			// address, offset 19 in the row is byte 4's second digit, and the gap at 30 maps to
			// byte 8.
			if (linePos < rowWidth - _hexFormatter.TxtPartWidth)
			{
				m_stPosition.newPos = m_stPosition.relative * _hexFormatter.RowBytesCount;
				int pos = _hexFormatter.AddressWidth + _hexFormatter.SpacesAfterAddress;
				int colPos = 0;
				int cnt = -1;
				for (; pos <= linePos;	)
				{
					if (++cnt == 2 + _hexFormatter.SpacesBetweenBytes)
					{
						colPos++;
						cnt = 0;
					}
					m_stPosition.hPos = (cnt == 0);
					if (colPos == _hexFormatter.ColumnBytesCount)
					{
						pos += _hexFormatter.SpacesBetweenHexCols - _hexFormatter.SpacesBetweenBytes;
						m_stPosition.newPos += colPos;
						colPos = 0;
						cnt = -1;
					}
					else
						pos++;
				}
				m_stPosition.newPos += colPos;
				m_stPosition.columnPart = true;
			}
			else
			{
				// In the text area the widths of the address and hex parts are subtracted, so row
				// offset 60 is byte 4 with defaults; hPos keeps its previous value.
				m_stPosition.newPos = m_stPosition.relative * _hexFormatter.RowBytesCount + linePos;
				m_stPosition.newPos -= _hexFormatter.AddressWidth + _hexFormatter.SpacesAfterAddress + _hexFormatter.HexPartWidth;
				m_stPosition.columnPart = false;
			}
		}
		
		/// <summary>
		/// Moves to byte pos and highlights one character: the hex digit when columnPart is set,
		/// otherwise the text character. Out-of-range positions are ignored, which keeps the arrow
		/// keys from running past either end. It works on the plain editor, which ClearFormatting
		/// installs for hex mode.
		/// </summary>
		private void InternalPositioning(int pos)
		{
			if (pos < 0 || pos >= _streamLength)
				return;
			m_stPosition.newPos = pos;
			GetPosition();
			m_txtEditor.Select();
			m_txtEditor.sel.Clear();
			m_txtEditor.sel.SelStart = m_stPosition.columnPart ? m_stPosition.absolute : m_stPosition.m_bytesBeforePos;
			m_txtEditor.sel.SelLength = m_stPosition.selLength;
		}
		
		#region Events
		private void Control_MouseUp(object sender, MouseEventArgs e)
		{
			// Only a plain click with no drag selection snaps to a byte, so selections made with
			// the mouse are kept.
			if (m_bFormatOn && m_txtEditor.sel.SelLength == 0)
			{
				GetHexOrTextSelection();
				InternalPositioning(m_stPosition.newPos);
			}
			OnMouseUp(e);
		}
		
		protected void editor_KeyDown(object sender, KeyEventArgs e)
		{
			// In hex mode the navigation keys are consumed here and move in byte units; other keys
			// fall through to the clipboard shortcuts and then to this control's KeyDown.
			if (m_bFormatOn)
			{
				e.Handled = true;
				switch (e.KeyData)
				{
					case Keys.Up:
						InternalPositioning(m_stPosition.newPos - _hexFormatter.RowBytesCount);
						break;
					case Keys.Down:
						InternalPositioning(m_stPosition.newPos + _hexFormatter.RowBytesCount);
						break;
					case Keys.Left:
					case Keys.Control | Keys.Left:
						// In the hex column Left steps one digit: from the second digit to the
						// first of the same byte, or from the first digit to the previous byte's
						// second digit, e.g. byte 5 digit 1 goes to byte 4 digit 2. At byte 0
						// digit 1 nothing moves.
						if (m_stPosition.columnPart && !e.Control)
						{
							if (!m_stPosition.hPos || m_stPosition.newPos > 0)
								m_stPosition.hPos = !m_stPosition.hPos;
							InternalPositioning(m_stPosition.newPos - (m_stPosition.hPos ? 0 : 1));
						}
						else
						{
							// Ctrl+Left, or Left in the text column, moves a whole byte and lands
							// on its first digit.
							if (m_stPosition.columnPart)
								m_stPosition.hPos = true;
							InternalPositioning(m_stPosition.newPos - 1);
						}
						break;
					case Keys.Right:
					case Keys.Control | Keys.Right:
						if (m_stPosition.columnPart && !e.Control)
						{
							// Right mirrors Left: first digit to the second digit of the same
							// byte, second digit to the next byte's first. On the last byte's
							// second digit it stays put.
							if (m_stPosition.hPos || m_stPosition.newPos + 1 < _streamLength)
								m_stPosition.hPos = !m_stPosition.hPos;
							InternalPositioning(m_stPosition.newPos + (m_stPosition.hPos ? 1 : 0));
						}
						else
						{
							if (m_stPosition.columnPart)
								m_stPosition.hPos = true;
							InternalPositioning(m_stPosition.newPos + 1);
						}
						break;
					case Keys.Tab:
						// Tab switches between the hex and text columns for the same byte.
						m_stPosition.columnPart = !m_stPosition.columnPart;
						InternalPositioning(m_stPosition.newPos);
						break;
					case Keys.Home:
						m_stPosition.newPos -= (m_stPosition.newPos % _hexFormatter.RowBytesCount);
						InternalPositioning(m_stPosition.newPos);
						break;
					case Keys.End:
						// End moves to the row's last byte, e.g. byte 20 goes to 31, clamped to
						// the last byte of a short final row.
						m_stPosition.newPos += _hexFormatter.RowBytesCount - m_stPosition.newPos % _hexFormatter.RowBytesCount - 1;
						if (m_stPosition.newPos >= _streamLength)
							m_stPosition.newPos = _streamLength - 1;
						InternalPositioning(m_stPosition.newPos);
						break;
					case Keys.PageUp:
					case Keys.PageDown:
						// Page keys put a plain caret at the current place and leave the key to
						// the editor for scrolling; m_bUserAction makes editor_SelectionChanged
						// snap the new caret back to a byte.
						SetSelection(m_stPosition.columnPart ? m_stPosition.absolute : m_stPosition.m_bytesBeforePos);
						m_bUserAction = true;
						e.Handled = false;
						break;
					default:
						e.Handled = false;
						break;
				}
			}
			if (!e.Handled)
			{
				// Clipboard shortcuts run only when CanCut, CanCopy or CanPaste allow them; in hex
				// mode Readonly is set, so only copy works.
				e.Handled = true;
				switch (e.KeyData)
				{
					case Keys.Control | Keys.X:
						if (CanCut)
							Cut();
						break;
					case Keys.Control | Keys.C:
					case Keys.Control | Keys.Insert:
						if (CanCopy)
							Copy();
						break;
					case Keys.Control | Keys.V:
					case Keys.Shift | Keys.Insert:
						if (CanPaste)
							Paste();
						break;
					default:
						e.Handled = false;
						break;
				}
			}
			// Keys still unhandled are raised as this control's own KeyDown.
			if (!e.Handled)
				base.OnKeyDown(e);
		}

		protected void editor_SelectionChanged(object sender, EventArgs e)
		{
			if (m_bUserAction)
			{
				m_bUserAction = false;
				bool tempColumnPart = m_stPosition.columnPart;

				// A caret after the last character is stepped back one so that it maps to a byte
				// on the last row.
				if (SelectionStart == InternalText.Length && SelectionStart > 0)
					SelectionStart -= 1;

				GetHexOrTextSelection();
				// GetHexOrTextSelection recomputes columnPart from where the caret lands, so the
				// column in use before the page key is restored here.
				m_stPosition.columnPart = tempColumnPart;
				InternalPositioning(m_stPosition.newPos);
			}
		}
		#endregion

		/// <summary>
		/// Switches hex mode on or off, stopping the running formatter on every call, even when the
		/// mode does not change. Turning on forces the plain editor, saves the current font and
		/// applies the read-only draft font. Turning off restores the saved font and the read-only
		/// state from ReadOnly. Either change clears the text, with layout suspended while the
		/// properties change.
		/// </summary>
		private void ClearFormatting(bool turnOnFormatting)
		{
			_hexFormatter.StopFormatting(); 
			if (m_bFormatOn == turnOnFormatting)
				return;
			if (turnOnFormatting)
			{
				Controls.Clear();
				Controls.Add(m_txtEditor);
				m_isRtfTextBox = false;
			}
			SuspendLayout();
			
			InternalText = string.Empty;
			
			try
			{
				m_bFormatOn = turnOnFormatting;
				if (m_bFormatOn)
				{
					_oldFont = Font;
					Readonly = true;
					AutoWordSelection = false;
					Font = draftFont;
				}
				else
				{
					Font = _oldFont;
					Readonly = !m_bReadOnly;
					AutoWordSelection = true;
				}
			}
			finally { ResumeLayout(); }
		}
		
		#region HexFormatter handlers
		/// <summary>
		/// FormatDone is true only while this callback runs, so it is checked here. The caret is
		/// reset to byte 0 only if an editor already has focus, so formatting does not move focus.
		/// </summary>
		private void _hexFormatter_DataFormatDone(object sender, EventArgs e)
		{
			if (m_bFormatOn)
			{
				if (_hexFormatter.FormatDone)
				{
					InternalText = _hexFormatter.FormattedText;
					if (m_rtfEditor != null && m_rtfEditor.Focused || m_txtEditor != null && m_txtEditor.Focused)
						UpdateFocus();
				}
			}
		}
		
		/// <summary>
		/// Shows the partial dump once the first page of rows is ready, before the whole buffer is
		/// formatted.
		/// </summary>
		private void _hexFormatter_PageFormatDone(object sender, EventArgs e)
		{
			if (m_bFormatOn)
				InternalText = _hexFormatter.FormattedText;
		}
		#endregion

		/// <summary>
		/// Both editors forward text changes as this control's TextChanged.
		/// </summary>
		private void m_rtfEditor_TextChanged(object sender, EventArgs e)
		{
			OnTextChanged(null);
		}
		private void m_txtEditor_TextChanged(object sender, EventArgs e)
		{
			OnTextChanged(null);
		}
	}
}
