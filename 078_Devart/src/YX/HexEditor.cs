using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.Shell.Utils;

namespace YX
{
	internal sealed class HexEditor : oXa, IHexEditor
	{
		#region Fields

		private HexFormatter formatter = new HexFormatter();

		private string dataText = String.Empty;
		private byte[] data;
		private bool updatePositionPending;
		#endregion

        public HexEditor()
        {
			WinUtils.FixFPU();

			Font = new Font("courier", 10f);
			jbm = VelneNo.Common.EditBorderStyle.None;
			
			ReadOnly = true;

			formatter.FinishEvent += formatter_FinishEvent;
			formatter.UpdateEvent += formatter_UpdateEvent;

			base.TextChanged += new EventHandler<TextChangedEventArgs>(HexEditor_TextChanged);
			this.KeyDown += new KeyEventHandler(HexEditor_KeyDown);
			this.MouseDoubleClick += new MouseEventHandler(HexEditor_MouseDoubleClick);
        }

		private HexEditor.DisplayState state;
		internal struct DisplayState
		{
			//Offset of the current byte
			public int Offset;
			//Number of the current line
			public int Line;
			//Column of the current byte in the hex part of the line
			public int HexColumn;
			//Column of the current byte in the ASCII part of the line
			public int AsciiColumn;
			//Caret position in the hex part
			public int HexPosition;
			//Caret position in the ASCII part
			public int AsciiPosition;
			//Caret width (and cursor width as well)
			public int CaretWidth;
			//Is current position at the first hex digit of the byte
			public bool AtFirstDigit;
			//are we in the bytes block (InHexPart) or in ASCII part (!InHexPart)
			public bool InHexPart;

			/// <summary>
			/// Set all display variables to their initial states
			/// </summary>
			public void Reset()
			{
				Offset = 0;
				Line = 0;
				HexColumn = 0;
				AsciiColumn = 0;
				HexPosition = 0;
				AsciiPosition = 0;
				CaretWidth = 1;
				AtFirstDigit = true;	//Left to caret position
				InHexPart = true;	//In the bytes block
			}
		}
		#region Properties

		/// <summary>
		/// Gets a value indicating whether the current HexEditor is empty state.
		/// </summary>
		/// <returns>true if the current HexEditor is empty state; otherwise, false</returns>
		public bool IsEmpty
		{
			get
			{
				IStringListEx sl = pbI;
				return sl == null || sl.IsEmpty;
			}
		}

        /// <summary>
        /// Get or set offset of the current byte
        /// </summary>
        public int Offset {
			get { return state.Offset; }
			set { this.MoveToOffset(value); }
		}

        /// <summary>
		/// gets or sets the binary data 
		/// </summary>
		public object Data
		{
			get { return data; }
			set
			{
				byte[] bytes = value as byte[];

				// Data becomes empty text when the value is not a byte array.
				dataText = bytes == null ? string.Empty : Encoding.Default.GetString(bytes);

				data = bytes;
				state.Reset();

				if (bytes != null) this.dataLength = bytes.Length; else this.dataLength = 0;

				// Format cancels any formatting still in progress before starting on the new
				// bytes.
				this.formatter.Format(bytes);
			}
		}

		private int dataLength;
		#endregion

		#region Commands
		public override CommandStatus UpdateCommand(ICommand command, object param)
		{
			if (command.Group == "Standard" && command.Category == "Edit")
			{
				switch (command.Name)
				{
				case "Copy":
					// Copy is enabled only while B5S() returns false.
					command.Enabled = tb0().B5S() == false;
					break;
				default:
					command.Enabled = command.Visible = false;
					break;
				}

				return CommandStatus.Handled;
			}

			return CommandStatus.Default;
		}

		public override CommandStatus InvokeCommand(ICommand command, object param)
		{
			switch (command.Name)
			{
			case "Copy":
				if (command.Group == "Standard")
				{
					tb0().V5J();
					return CommandStatus.Handled;
				}
				break;
			}

			return CommandStatus.Default;
		}
		#endregion

		/// <summary>
		/// Dispose object
		/// </summary>
		/// <param name="disposing">releasing managed and native</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.formatter != null)
				{
					// Handlers are detached before Dispose, so a late worker notification does not
					// reach a disposed control.
					this.formatter.FinishEvent -= new EventHandler(formatter_FinishEvent);
					this.formatter.UpdateEvent -= new EventHandler(formatter_UpdateEvent);
					this.formatter.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Methods

		/// <summary>
		/// Set caret in the specified position
		/// </summary>
		/// <param name="position"></param>
		private void SetCaretPosition(int position)
		{
			this.tb0().h5D();
			this.tb0().R5A = position;
			this.tb0().q5Q = 0;
		}

		/// <summary>
		/// Sets display variables suitably to current Offset
		/// </summary>
		private void UpdateDisplayState()
		{
			byte lineLength = formatter.LineLength;

			// Every line has the same length, so positions in the text are LineLength * line +
			// column.
			state.Line = (int)Math.Floor((double)state.Offset / (double)formatter.BytesPerLine);

			int byteInLine = state.Offset % formatter.BytesPerLine;

			state.HexColumn = formatter.OffsetSize + formatter.OffsetSpacing;
			byte i = 0;
			// Each byte is 2 digits plus ByteSpacing; after every full block the extra block
			// spacing is added.
			while (i < byteInLine)
			{
				state.HexColumn += (2 + formatter.ByteSpacing);
				if ((++i % formatter.BytesPerBlock) == 0)
					state.HexColumn += formatter.BlockSpacing - formatter.ByteSpacing;
			}

			state.AsciiColumn = formatter.OffsetSize + formatter.OffsetSpacing + formatter.DataWidth + byteInLine;
			// The second hex digit is one character to the right of the first.
			state.HexPosition = lineLength * state.Line + state.HexColumn + (state.AtFirstDigit ? 0 : 1);
			state.AsciiPosition = lineLength * state.Line + state.AsciiColumn;
		}

		/// <summary>
		/// updates internal display variables according to caret position
		/// </summary>
		private void UpdateOffsetFromCaret()
		{
			byte lineLength = formatter.LineLength;
			state.Line = (int)Math.Floor((double)tb0().R5A / lineLength);
			int column = tb0().R5A % lineLength;
			if (column < formatter.OffsetSize + formatter.OffsetSpacing)
			{
			//clicked before offset value
				state.Offset = state.Line * formatter.BytesPerLine;
				state.InHexPart = true;
				state.AtFirstDigit = true;
			}
			else if (column < lineLength - formatter.AsciiWidth)
			{
			//clicked in the hex part of the line
				state.Offset = state.Line * formatter.BytesPerLine;
				byte position = (byte)(formatter.OffsetSize + formatter.OffsetSpacing);
				byte blockBytes = 0;
				int charInByte = -1;
				// Walks the hex columns char by char, counting bytes within the current block and
				// whether the caret is on a byte's first digit.
				while (position <= column)
				{
					if (++charInByte == 2 + formatter.ByteSpacing)
					{
						blockBytes++;
						charInByte = 0;
					}
					state.AtFirstDigit = charInByte == 0;
					if (blockBytes == formatter.BytesPerBlock)
					{
						//skip the additional separator chars after each block
						position += (byte)(formatter.BlockSpacing - formatter.ByteSpacing);
						state.Offset += blockBytes;
						blockBytes = 0;
						charInByte = -1;
					}
					else
						position++;
				}
				state.Offset += blockBytes;
				state.InHexPart = true;
			}
			else
			{
				// In the ASCII part each byte takes one column, so the offset follows directly
				// from the column.
				state.Offset = state.Line * formatter.BytesPerLine + column - (formatter.OffsetSize + formatter.OffsetSpacing + formatter.DataWidth);
				state.InHexPart = false;
			}
		}

		/// <summary>
		/// Set the current position and display all the changes in the editor (if needed)
		/// </summary>
		/// <param name="offset">Postion of a current position</param>
		private void MoveToOffset(int offset)
		{
			// Out-of-range moves are ignored, which also stops Up, Down, Left and Right at the
			// edges of the data.
			if (offset < 0 || offset >= this.dataLength)
				return;

			state.Offset = offset;
			UpdateDisplayState();

			this.Select();
			this.tb0().h5D();
			this.tb0().R5A = state.InHexPart ? state.HexPosition : state.AsciiPosition;
			this.tb0().q5Q = state.CaretWidth;
		}

		/// <summary>
		/// Handle key down events (navigation ect)
		/// </summary>
		private void HexEditor_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;

			switch (e.KeyData)
			{
			case Keys.Up:
				MoveToOffset(state.Offset - formatter.BytesPerLine);
				break;
			case Keys.Down:
				MoveToOffset(state.Offset + formatter.BytesPerLine);
				break;
			case Keys.Left:
			case Keys.Control | Keys.Left:
				if (state.InHexPart && !e.Control)
				{
					// Left in the hex part steps one digit: from the first digit it moves to the
					// previous byte's second digit.
					if (!state.AtFirstDigit || state.Offset > 0)
						state.AtFirstDigit = !state.AtFirstDigit;
					MoveToOffset((state.Offset - (state.AtFirstDigit ? 0 : 1)));
				}
				else
				{
					if (state.InHexPart)
						state.AtFirstDigit = true;
					MoveToOffset(state.Offset - 1);
				}
				break;
			case Keys.Right:
			case Keys.Control | Keys.Right:
				if (state.InHexPart && !e.Control)
				{
					// Right from the second digit moves to the next byte's first digit.
					if (state.AtFirstDigit || state.Offset + 1 < this.dataLength)
						state.AtFirstDigit = !state.AtFirstDigit;
					MoveToOffset(state.Offset + (state.AtFirstDigit ? 1 : 0));
				}
				else
				{
					if (state.InHexPart)
						state.AtFirstDigit = true;
					MoveToOffset(state.Offset + 1);
				}
				break;
			case Keys.Tab:
				state.InHexPart = !state.InHexPart;
				MoveToOffset(state.Offset);
				break;
			case Keys.Home:
				state.Offset -= state.Offset % formatter.BytesPerLine;
				MoveToOffset(state.Offset);
				break;
			case Keys.End:
				// Moves to the last byte of the line, clamped to the last byte of the data for a
				// partial final line.
				state.Offset = Math.Max(0, Math.Min(state.Offset + (formatter.BytesPerLine - (state.Offset % formatter.BytesPerLine) - 1), dataLength - 1));
				MoveToOffset(state.Offset);
				break;
			case Keys.Prior://'pgup'
			case Keys.Next://'pgdn'
				if(state.InHexPart)
					SetCaretPosition(state.HexPosition);
				else
					SetCaretPosition(state.AsciiPosition);
				// Page keys are left to the base editor; the byte offset is recomputed from the
				// caret once the text is updated.
				this.updatePositionPending = true;//to update position after the text is updated
				e.Handled = false;
				break;
			default:
				e.Handled = false;
				break;
			}
		}

		//When updated, set cursor. Occurs in the end of text changing, Readonly insensitive
		private void OnTextUpdated(object sender, EventArgs e)
		{
			if (this.updatePositionPending)
			{
				this.updatePositionPending = false;
				bool inHexPart = state.InHexPart;
				int caret = tb0().R5A;
				// A caret at the very end of the text lies past the last byte, so it is stepped
				// back one character.
				if (caret == this.Text.Length && caret > 0)//set the caret to the end
					this.tb0().R5A--;
				UpdateOffsetFromCaret();
				// UpdateOffsetFromCaret may change InHexPart from the column; the side the user
				// was in is kept.
				state.InHexPart = inHexPart;
				MoveToOffset(state.Offset);
			}
		}

		/// <summary>
		/// Update the text, performed when notified that formatting is finished
		/// </summary>
		private void formatter_FinishEvent(object sender, EventArgs e)
		{
			// Skips a finish notification from a run that was cancelled in the meantime.
			if (formatter.IsFinished)
			{
				this.Text = formatter.FormattedText;
				// The caret is only moved to the first byte when the editor has focus, so focus is
				// not taken from another control.
				if (Focused)
				{
					this.MoveToOffset(0);
					Focus();
				}
			}
		}

		private void formatter_UpdateEvent(object sender, EventArgs e)
		{
			this.Text = formatter.FormattedText;
		}
		private void HexEditor_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (this.TextChanged != null)
				this.TextChanged(sender, e);
		}

		/// <summary>
		/// Set the position if double clicked
		/// </summary>
		private void HexEditor_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (tb0().B5S())
			{
				UpdateOffsetFromCaret();
				MoveToOffset(state.Offset);
			}
		}
		#endregion //Methods

		#region Events

		public event EventHandler<TextChangedEventArgs> TextChanged;
		#endregion
	}
}
