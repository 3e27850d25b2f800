/*
 * Turns a byte array into a text hex dump in which each row holds an address, sixteen bytes as
 * two-digit hex in two columns of eight, and the same bytes as printable characters. Format takes
 * a lock, resets state and runs DoFormat on the calling thread. DoFormat fills FormattedText,
 * raises PageFormatDone after the hundredth complete row and raises DataFormatDone at the end.
 * Calling Dispose from another thread stops the loop and leaves FormattedText empty.
 */
using System;
using System.Globalization;
using System.Text;

namespace Devart.Shell {
	/// <summary>
	/// HexFormatter - convert binary data to hex view
	/// </summary>
	internal sealed class HexFormatter : IDisposable {
		#region Constants
			private int addressWidth;			// Initial: 2 | 4 | 8
			private byte spacesAfterAddress = 2;
			private byte spacesBetweenCols = 2;
			private byte spacesBeforeText = 2;
			private byte spacesBetweenBytes = 1;
			private byte rowBytesCount = 16;	// ColumnsCount * ColumnBytesCount
			private byte columnBytesCount = 8;
			private byte minPageLength = 100;	// Page (group of rows) in which text will be formatted
			public byte SpacesAfterAddress {
				get { return spacesAfterAddress; }
			}
			public byte SpacesBetweenHexCols {
				get { return spacesBetweenCols; }
			}
			public byte SpacesBeforeText {
				get { return spacesBeforeText; }
			}
			public byte SpacesBetweenBytes {
				get { return spacesBetweenBytes; }
			}
			public byte RowBytesCount {
				get { return rowBytesCount; }
			}
			public byte ColumnBytesCount {
				get { return columnBytesCount; }
			}
			public int AddressWidth {
				get { return addressWidth; }
			}
			public byte ColumnsCount {
				get { return (byte)(RowBytesCount / ColumnBytesCount); }
			}
			/// <summary>
			/// With the defaults this is 16*2 + 2 + 1*7*2 + 2 = 50 characters, which matches what
			/// DoFormat writes into the hex builder for one full row.
			/// </summary>
			public byte HexPartWidth {
				get {
					return (byte)(RowBytesCount * 2
						+ SpacesBetweenHexCols
						+ SpacesBetweenBytes * (ColumnBytesCount - 1) * ColumnsCount
						+ SpacesBeforeText);
				}
			}
			public byte TxtPartWidth {
				// This is sixteen characters plus the line break, so the value depends on the
				// platform's newline length.
				get { return (byte)(RowBytesCount + Environment.NewLine.Length); }
			}
			public byte RowWidth {
				get { return (byte)(addressWidth + spacesAfterAddress + HexPartWidth + TxtPartWidth); }
			}
			public string FormattedText {
				get { return formattedText; }
			}
			public bool FormatDone {
				get { return formatDone && !disposed; }
			}
		#endregion
		//
		private const char PlaceHolder = '.';
		private bool formatDone = false;
		private bool disposed = false;
		string formattedText = string.Empty;
		byte[] localData;
		private object sync = new object();
		//
		public HexFormatter() {
		}
		public void Dispose() {
			disposed = true;
		}
		public void Format(byte[] localData) {
			lock (sync) {
				this.formatDone = false;
				this.formattedText = string.Empty;
				// Null or empty input finishes at once with an empty FormattedText and still
				// raises DataFormatDone.
				if (localData == null || localData.Length == 0) {
					this.formatDone = true;
					OnDataFormatDone(EventArgs.Empty);
					return;
				}
				this.localData = localData;
				DoFormat();
			}
		}
		#region
		public event EventHandler PageFormatDone;
		public event EventHandler DataFormatDone;
		#endregion
		//
		private void DoFormat() {
			try {
				int n = localData.Length;
				//
				// calculates width of the address
				//
				addressWidth = GetAddressWidth(n);
				//
				// calculte max. capacity
				//
				int textLen = (RowWidth * (int)Math.Ceiling((double)n / (double)RowBytesCount));
				//
				// format of the address, hex/txt values
				//
				string fAdr = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}:X{1}}}", addressWidth + SpacesAfterAddress, addressWidth);
				// Each byte already carries one trailing space, so these pads add only one more
				// space between columns and before the text.
				string fSC = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}}}", SpacesBetweenHexCols - SpacesBetweenBytes);
				string fSB = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}}}", SpacesBeforeText - SpacesBetweenBytes);
				string fHx = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}:X2}}", SpacesBetweenBytes + 2);
				//
				StringBuilder sb = new StringBuilder(textLen);
				StringBuilder hex = new StringBuilder(HexPartWidth);  // builder for hex content
				StringBuilder txt = new StringBuilder(TxtPartWidth);  // builder for txt content
				int offset = -1;									  // initial offset
				byte innerOffset = 0;  // offset inside a row
				byte columnOffset = 0; // offset inside a hex column
				int currentPage = 0;
				//
				while (++offset < n && !disposed) {
					hex.AppendFormat(fHx, localData[offset]);
					//
					char ch = (char)localData[offset];
					txt.Append(ConvertCharacter(ch));
					columnOffset++;
					//
					if ((++innerOffset) == RowBytesCount) {
						sb.AppendFormat(fAdr, offset - RowBytesCount + 1);
						hex.AppendFormat(fSB, "");					// spaces before text
						sb.Append(hex.ToString());					// hex content
						hex.Remove(0, hex.Length);
						txt.Append(Environment.NewLine);
						sb.Append(txt.ToString());					// text content
						txt.Remove(0, txt.Length);
						//
						if (++currentPage == minPageLength) {
							formattedText = sb.ToString();
							OnPageFormatDone(EventArgs.Empty);
						}
						innerOffset = 0;
						columnOffset = 0;
					} else if (columnOffset == ColumnBytesCount) {
						hex.AppendFormat(fSC, "");
						columnOffset = 0;
					}
				}
				//
				// if format was cancelled
				//
				if (disposed) {
					formattedText = string.Empty;
					return;
				}
				//
				// if last row is incomplete
				//
				if (hex.Length > 0) {
					// The address is n minus the bytes still pending; for n = 20, 4 bytes remain,
					// giving 0x10.
					sb.AppendFormat(fAdr, n - txt.Length);
					// This pads the hex part to the builder's capacity, HexPartWidth, so the text
					// column lines up with full rows; this last row gets no line break.
					string fill = string.Format(CultureInfo.InvariantCulture, @"{{0,-{0}}}", (hex.Capacity - hex.Length));
					hex.AppendFormat(fill, "");
					sb.Append(hex.ToString());
					hex.Remove(0, hex.Length);
					sb.Append(txt.ToString());
					txt.Remove(0, txt.Length);
				}
				this.formatDone = true;
				formattedText = sb.ToString();
				OnDataFormatDone(EventArgs.Empty);
			} catch (OutOfMemoryException e) {
				throw new MessageException(ErrorsRes.OutOfMemoryMessage, e);
			}
		}
		private void OnPageFormatDone(EventArgs e) {
			if (disposed) return;
			if (PageFormatDone != null) PageFormatDone(this, e);
		}
		private void OnDataFormatDone(EventArgs e) {
			if (disposed) return;
			if (DataFormatDone != null) DataFormatDone(this, e);
			// Handlers see FormatDone as true while they run, and it is reset to false afterwards.
			formatDone = false;
		}
		/// <summary>
		/// The width depends on the length, not the last offset: 255 bytes give 2 digits, 256 give
		/// 4, and more than 65535 give 8.
		/// </summary>
		private static byte GetAddressWidth(int length) {
			if (length <= 0xFF) {
				return 2;
			} else if (length <= 0xFFFF) {
				return 4;
			} else {
				return 8;
			}
		}
		private char ConvertCharacter(char c) {
			int b = c;
			// Control bytes below 0x20 and every byte from 0x7F up are shown as the placeholder.
			if (b < ' ' || b >= '\x7F') {
				return PlaceHolder;
			} else {
				return c;
			}
		}
	}
}
