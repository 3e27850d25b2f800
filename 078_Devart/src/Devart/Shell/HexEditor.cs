/*
 * A read-only hex viewer. Bytes assigned to Data go to a HexFormatter, whose finished text is
 * shown as rows of address, hex digits and text characters. The editor keeps a caret model in
 * caretPos and converts in both directions between it and character positions. Keys and GotoOffset
 * start from a byte offset and work out which characters to select. Mouse clicks and page keys
 * start from the character the base control placed the caret on and work back to a byte offset. Of
 * the standard commands only Copy is offered; the rest are hidden.
 */
namespace Devart.Shell {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;

	using Devart.Shell.Utils;

	/// <summary>
	///  Represents HexEditor dll wrapper.
	/// </summary>
	internal sealed class HexEditor : Devart.Shell.Vs.VsCustomSyntaxEdit, IHexEditor {
		#region Nested Class

		/// <summary>
		/// Caret state shared by every navigation path. byteOffset indexes the data. row, hexColumn
		/// and txtColumn locate that byte inside a formatted row. symbHexOffset and symbTxtOffset
		/// are absolute character positions in Text. firstTetrad marks the high hex digit, inHex
		/// selects the hex pane, and selCount is how many characters get highlighted. Init puts the
		/// caret on byte 0, high digit, hex pane, with one character highlighted.
		/// </summary>
		internal struct CaretPositionInfo {
			public int byteOffset;
			public int row;
			public int hexColumn;
			public int txtColumn;
			public int symbHexOffset;
			public int symbTxtOffset;
			public int selCount;
			public bool firstTetrad;
			public bool inHex;
			public void Init() {
				byteOffset		= 0;
				row				= 0;
				hexColumn		= 0;
				txtColumn		= 0;
				symbHexOffset	= 0;
				symbTxtOffset	= 0;
				selCount		= 1;
				firstTetrad		= true;
				inHex			= true;
			}
		}

		#region Fields
		/// <summary>
		/// Supplies the row layout metrics that both conversion methods depend on, as well as the
		/// formatted text.
		/// </summary>
		private HexFormatter hexFormatter	= new HexFormatter();
		private string		 originalText;
		private byte[]		 originalData;
		private bool		 pageChanged;
		private CaretPositionInfo caretPos;
		/// <summary>
		/// Upper bound used by GotoOffset. It is 0 when there is no data, so every move is ignored.
		/// </summary>
		private int               lastDataLength = 0;
		/// <summary>
		/// Subscribers of this class's own TextChanged event; HexEditor_TextChanged raises it from
		/// the base event.
		/// </summary>
		private EventHandler<TextChangedEventArgs> cp;
		#endregion

		#endregion


		#region Constructors

		/// <summary>
		/// Initializes the new instance of the <see cref="HexEditor"/> class.
		/// </summary>
		public HexEditor() {
			WinUtils.FixFPU();
			
			Font        = new Font("courier", 10f);
			BorderStyle = VelneNo.Common.EditBorderStyle.None;
			// The user cannot edit; editor_KeyDown does the caret movement instead.
			ReadOnly    = true;

			hexFormatter.DataFormatDone += new EventHandler(DataFormatted);
			hexFormatter.PageFormatDone += new EventHandler(PageFormatted);

			// Attached through base because this class's TextChanged hides the inherited event.
			base.TextChanged += new EventHandler<TextChangedEventArgs>(HexEditor_TextChanged);
			this.KeyDown += new KeyEventHandler(editor_KeyDown);
			this.SelectionChanged += new EventHandler(HexEditor_SelectionChanged);
			this.MouseUp += new MouseEventHandler(HexEditor_MouseUp);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets a value indicating whether editor is empty.
		/// </summary>
		public bool IsEmpty {
			get { return Lines.IsEmpty; }
		}
		
		/// <summary>
		/// Gets or sets current offset.
		/// </summary>
		public int Offset {
			get {
				return caretPos.byteOffset;
			}
			set {
				GotoOffset(value);
			}
		}


		/// <summary>
		/// Gets or sets editor data.
		/// </summary>
		public object Data {
			get { return originalData; }
			set {
				// Any value that is not a byte[], null included, is treated as no data: empty text
				// and length 0.
				byte[] temp = value as byte[];
				this.originalText = (temp == null) ? System.String.Empty : System.Text.Encoding.Default.GetString(temp);
				this.originalData = temp;
				// Resets the nibble and pane flags so a previous document's caret does not carry
				// over.
				caretPos.Init();
				if (temp != null)
					lastDataLength = temp.Length;
				else
					lastDataLength = 0;
				// The text reaches the control only when the formatter raises DataFormatDone or
				// PageFormatDone (see DataFormatted and PageFormatted).
				hexFormatter.Format(temp);
			}
		}


		#endregion

		#region Events

		/// <summary>
		/// Occurs when text was changed.
		/// </summary>
		/// <remarks>
		/// Raises the <c>TextChanged</c> event.
		/// </remarks>
		public event EventHandler<TextChangedEventArgs> TextChanged {
			// Synchronized locks the instance, so adding and removing handlers on cp do not
			// interleave.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { cp += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { cp -= value; }
		}
		#endregion

		#region IHexEditor
		/// <summary>
		/// Update (VSSDK) object commands.
		/// </summary>
		/// Disable editing functions.
		public override CommandStatus UpdateCommand(ICommand command, object instance) {
			// Only the "Standard" group is handled. Copy is enabled when text is selected; every
			// other standard command is hidden and reported as NotSupported; other groups get
			// UnknownGroup.
			if(command.Group == "Standard") {
				switch(command.Name) {
					case "Copy":
						command.Enabled = !this.Selection.IsEmpty;
						break;
					default:
						command.Visible = false;
						return CommandStatus.NotSupported; 
				}

				return CommandStatus.OK;
			}

			return CommandStatus.UnknownGroup;
		}

		/// <summary>
		/// Invoke (VSSDK) object commands.
		/// </summary>
		public override CommandStatus InvokeCommand(ICommand command, object instance) {
			// Runs only Copy; this mirrors UpdateCommand.
			if(command.Group == "Standard") {
				switch(command.Name) {
					case "Copy":
						this.Selection.Copy();
						break;
					default:
						return CommandStatus.NotSupported;
				}

				return CommandStatus.OK;
			}

			return CommandStatus.UnknownGroup;
		}
		#endregion
	
		#region Destructor
		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Delegates compare by target and method, so a new delegate here removes the one
				// added in the constructor. Handlers are detached before the formatter is
				// disposed.
				hexFormatter.DataFormatDone -= new EventHandler(DataFormatted);
				hexFormatter.PageFormatDone -= new EventHandler(PageFormatted);
				hexFormatter.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Collapses the selection to an empty caret at a character position.
		/// </summary>
		private void MoveToChar(int position) {
			this.Selection.Clear();
			this.Selection.SelectionStart = position;
			this.Selection.SelectionLength = 0;
		}

		/// <summary>
		/// Byte offset to character positions. Example layout: address 8 plus 2 spaces, 1 space
		/// between bytes, 4 bytes per column group, 2 spaces between groups. Byte x=5 of a row
		/// starts at 10, adds 3 per byte and 1 extra after the 4th byte: 10+15+1 = 26.
		/// </summary>
		private void GetCaretPosByByteOffset() {
			byte rowWidth = hexFormatter.RowWidth;
			caretPos.row = (int)Math.Floor((double)caretPos.byteOffset / (double)hexFormatter.RowBytesCount);
			int x = caretPos.byteOffset % hexFormatter.RowBytesCount;

			caretPos.hexColumn = hexFormatter.AddressWidth + hexFormatter.SpacesAfterAddress;
			byte i = 0;
			while (i < x) {
				caretPos.hexColumn += (2 + hexFormatter.SpacesBetweenBytes);
				if (++i % hexFormatter.ColumnBytesCount == 0)
					caretPos.hexColumn += (hexFormatter.SpacesBetweenHexCols - hexFormatter.SpacesBetweenBytes);
			}			

			// The text pane has one character per byte, placed directly after the hex part.
			caretPos.txtColumn = hexFormatter.AddressWidth + hexFormatter.SpacesAfterAddress + hexFormatter.HexPartWidth + x;

			// The +1 moves onto the low digit when the caret is on the second nibble.
			caretPos.symbHexOffset = rowWidth * caretPos.row + caretPos.hexColumn + (caretPos.firstTetrad ? 0 : 1);
			caretPos.symbTxtOffset = rowWidth * caretPos.row + caretPos.txtColumn;
		}

		/// <summary>
		/// The inverse of GetCaretPosByByteOffset. It reads SelectionStart and decides whether it
		/// falls in the address, hex or text area of its row.
		/// </summary>
		private void GetCaretPosByCharOffset() {
			byte rowWidth      = hexFormatter.RowWidth;
		
			//// Determine row
			caretPos.row = (int)Math.Floor((double)this.Selection.SelectionStart / (double)rowWidth);

			//// Determine pos within row
			int pos = this.Selection.SelectionStart % rowWidth;

			//// ADDRESS+SPACES or row begining ?
			if (pos < hexFormatter.AddressWidth + hexFormatter.SpacesAfterAddress) {
				caretPos.byteOffset = caretPos.row * hexFormatter.RowBytesCount;
				caretPos.inHex      = true;
				caretPos.firstTetrad = true;
				return;
			}

			//// ADDRESS+SPACES<caretPos<HEX PART ?
			if (pos < rowWidth - hexFormatter.TxtPartWidth) {
				caretPos.byteOffset = caretPos.row * hexFormatter.RowBytesCount;

				byte c    = (byte)(hexFormatter.AddressWidth + hexFormatter.SpacesAfterAddress);
				byte cols = 0;
				int position = -1;
				while (c <= pos){
					if (++position == 2 + hexFormatter.SpacesBetweenBytes) {
						cols++;
						position = 0;
					}
					
					caretPos.firstTetrad = position == 0;
					
					if(cols == hexFormatter.ColumnBytesCount) {
						c += (byte)(hexFormatter.SpacesBetweenHexCols - hexFormatter.SpacesBetweenBytes);
						caretPos.byteOffset += cols;
						cols = 0;
						position = -1;
					}
					else
						c++;
				}
				
				caretPos.byteOffset += cols;
				caretPos.inHex = true;

				return;
			}

			//// caretPos>=TXT PART  
			caretPos.byteOffset = caretPos.row * hexFormatter.RowBytesCount + (pos - (hexFormatter.AddressWidth + hexFormatter.SpacesAfterAddress + hexFormatter.HexPartWidth));
			caretPos.inHex      = false;
		}

		private void GotoOffset(int offset) {
			// Out-of-range offsets are ignored, so movement at either end of the data leaves the
			// caret where it is.
			if (offset < 0 || offset >= lastDataLength)
				return;

			caretPos.byteOffset = offset;
			GetCaretPosByByteOffset();
			// Focuses the control before the selection is set.
			Select();
			Selection.Clear();
			Selection.SelectionStart  = (caretPos.inHex) ? caretPos.symbHexOffset : caretPos.symbTxtOffset;
			Selection.SelectionLength = caretPos.selCount;
		}

		#endregion


		#region Private Event Handlers

		private void editor_KeyDown(object sender, KeyEventArgs e) {
			// Keys are marked handled by default; the default branch passes unlisted keys on to
			// the base control.
			e.Handled = true;

			switch (e.KeyData) {
				//// up
				case Keys.Up:
				{
					// Up and Down move one row of bytes. On the first or last row GotoOffset
					// rejects the target.
					GotoOffset(this.caretPos.byteOffset - hexFormatter.RowBytesCount);
					break;
				}
				//// down
				case Keys.Down:
				{
					GotoOffset(this.caretPos.byteOffset + hexFormatter.RowBytesCount);
					break;
				}
				//// left
				case Keys.Left:
				case Keys.Control | Keys.Left:
				{
					// Left in the hex pane moves one nibble. From byte 5's high digit it goes to
					// byte 4's low digit; from byte 5's low digit it goes to byte 5's high digit.
					// At byte 0's high digit the flag is left as it is.
					if (this.caretPos.inHex && !e.Control) {
						if (!this.caretPos.firstTetrad || this.caretPos.byteOffset > 0)
							this.caretPos.firstTetrad = !this.caretPos.firstTetrad;

						GotoOffset(this.caretPos.byteOffset - ((this.caretPos.firstTetrad) ? 0 : 1));
					}
					else {
						if (this.caretPos.inHex)
							this.caretPos.firstTetrad = true;

						GotoOffset(this.caretPos.byteOffset - 1);
					}
					break;
				}
				//// right
				case Keys.Right:
				case Keys.Control | Keys.Right:
				{
					// The mirror of Left. On the last byte's low digit the flag is not flipped and
					// the offset is unchanged.
					if (this.caretPos.inHex  && ! e.Control) {
						if (this.caretPos.firstTetrad || this.caretPos.byteOffset + 1 < lastDataLength)
							this.caretPos.firstTetrad = !this.caretPos.firstTetrad;

						GotoOffset(this.caretPos.byteOffset + ((this.caretPos.firstTetrad) ? 1 : 0));
					}
					else {
						if (this.caretPos.inHex)
							this.caretPos.firstTetrad = true;

						GotoOffset(this.caretPos.byteOffset + 1);
					}
					break;
				}
				//// Tab
				case Keys.Tab:
				{
					// Tab switches panes and keeps the same byte.
					this.caretPos.inHex = !this.caretPos.inHex;
					GotoOffset(this.caretPos.byteOffset);
					break;
				}
				//// Home
				case Keys.Home:
				{
					// Moves to the row's first byte; with 16 bytes per row, 21 becomes 16.
					this.caretPos.byteOffset -= this.caretPos.byteOffset % hexFormatter.RowBytesCount;
					GotoOffset(caretPos.byteOffset);
					break;
				}
				//// End
				case Keys.End:
				{
					// Last byte of the row. With 16 bytes per row, offset 21 becomes 21 + (16 - 5
					// - 1) = 31. On a short last row it is the last byte of the data.
					GotoOffset(Math.Min(this.caretPos.byteOffset + (hexFormatter.RowBytesCount - this.caretPos.byteOffset % hexFormatter.RowBytesCount - 1), lastDataLength - 1));
					break;
				}

				case Keys.PageUp:
				case Keys.PageDown:			
				{
					// Collapses the selection and lets the base control handle the page move.
					// HexEditor_SelectionChanged then maps the new character position back to a
					// byte.
					MoveToChar(caretPos.inHex ? caretPos.symbHexOffset : caretPos.symbTxtOffset);
					pageChanged  = true;
					e.Handled = false;
					break;
				}
				default:
					e.Handled = false;
					break;
			}
		}


		private void HexEditor_SelectionChanged(object sender, EventArgs e) {
			if (pageChanged) {
				this.pageChanged = false;
				bool inHex = this.caretPos.inHex;
				int txtPos = this.Selection.SelectionStart;
				// Guards against SelectionStart sitting on the position just past the end of Text,
				// which has no character.
				if (txtPos == this.Text.Length && txtPos > 0) // size of Text equal to number of chars,
					this.Selection.SelectionStart--;          // but SelectionStart counts from zero
				GetCaretPosByCharOffset();
				// Keeps the pane the user was in, even though the character position may lie in
				// the other pane.
				caretPos.inHex = inHex;
				GotoOffset(caretPos.byteOffset);
			}
		}


		
		void DataFormatted ( object sender, EventArgs e ) {
			// Ignores the event until the formatter reports FormatDone. The caret is reset to byte
			// 0 only if the control has focus.
			if (hexFormatter.FormatDone) {
				//// Set text
				Text = hexFormatter.FormattedText;


				//// Setup caret position
				if (Focused) {
					GotoOffset(0);
					Focus();
				}
			}
		}

		

		/// <summary>
		/// Replaces the text without moving the caret.
		/// </summary>
		void PageFormatted ( object sender, EventArgs e ) {
		    Text = hexFormatter.FormattedText;
		}

		private void HexEditor_TextChanged( object sender, TextChangedEventArgs args) {
			// Forwards the base event with its original sender and arguments.
			if ( this.cp != null )
				this.cp(sender,args);
		}

		private void HexEditor_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			// A drag selection is left alone; only a plain click snaps the caret to a byte cell.
			if (!this.Selection.IsEmpty)
				return;

			GetCaretPosByCharOffset();
			GotoOffset(caretPos.byteOffset);
		}

		#endregion
	}
}
