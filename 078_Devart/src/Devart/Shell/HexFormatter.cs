using System;
using System.Data;
using System.Threading;
using System.Text;
using EnvDTE;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using System.Globalization;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using Devart.Shell.Commands;
using Devart.Shell.Controls;


namespace Devart.Shell
{
	/// <summary>
	/// Defined the function for format binary data to hexadecimal representation.
	/// </summary>
	internal sealed class HexFormatter : IDisposable
	{
		private byte spacesAfterAddress = 2; // before first byte
		private byte spacesBetweenHexCols = 2; // between 16 byte hex values and text representation
		private byte spacesBeforeText = 2; // before start of text values
		private byte spacesBetweenBytes = 1; // between byte values
		private byte rowBytesCount = 16; // bytes per row
		private byte columnBytesCount = 8; // bytes per column
		private byte pageLinesCount = 100; // lines per page

		private int addressWidth;
		private char substitutionChar = '.'; // for unprintable characters
		private byte[] data;
		private Thread formatterThread;
		private string formattedText = string.Empty;

		private bool formatDone;
		private bool formatAborted;

		private EventHandler pageFormatHandler;
		private EventHandler dataFormatHandler;

		#region Properties
		public byte SpacesAfterAddress { get { return spacesAfterAddress; } }
		public byte SpacesBetweenHexCols { get { return spacesBetweenHexCols; } }
		public byte SpacesBeforeText { get { return spacesBeforeText; } }
		public byte SpacesBetweenBytes { get { return spacesBetweenBytes; } }
		public byte RowBytesCount { get { return rowBytesCount; } }
		public byte ColumnBytesCount { get { return columnBytesCount; } }
		public int AddressWidth { get { return addressWidth; } }
		/// <summary>
		/// With 16 bytes per row and 8 per column, this gives 2 hex columns.
		/// </summary>
		public byte ColumnsCount { get { return (byte)(this.RowBytesCount / this.ColumnBytesCount); } }

		public byte HexPartWidth
		{
			get
			{
				// Hex part: 16*2 digits + 2 + 1*7*2 + 2 = 50 characters. Each byte already carries
				// one trailing space, so Begin subtracts SpacesBetweenBytes from the gaps.
				return (byte)(RowBytesCount * 2 + SpacesBetweenHexCols + SpacesBetweenBytes * (ColumnBytesCount - 1) * ColumnsCount + SpacesBeforeText);
			}
		}

		public byte TxtPartWidth
		{
			get
			{
				// 16 text characters plus the line break, which makes 18 with a two-character
				// NewLine.
				return (byte)(RowBytesCount + Environment.NewLine.Length);
			}
		}

		public byte RowWidth
		{
			get
			{
				// For a 4-digit address this is 4 + 2 + 50 + 18 = 74 characters.
				return (byte)(addressWidth + SpacesAfterAddress + HexPartWidth + TxtPartWidth);
			}
		}

		public string FormattedText
		{
			get
			{
				return formattedText;
			}
		}

		/// <summary>
		/// This is true only while DataFormatDone handlers run, because OnDataFormatted clears
		/// formatDone after they return.
		/// </summary>
		public bool FormatDone
		{
			get
			{
				return formatDone && !formatAborted;
			}
		}
		#endregion

		public HexFormatter()
		{
		}

		#region Public methods
		public void Dispose()
		{
			StopFormatting();
		}

		/// <summary>
		/// Null or empty data starts no thread and raises DataFormatDone at once, with
		/// FormattedText empty.
		/// </summary>
		public void Format(byte[] data)
		{
			// Stop any running format before the shared fields are reset.
			StopFormatting();
			this.formatDone = false;
			this.formattedText = string.Empty;
			if (data == null || data.Length == 0)
			{
				this.formatDone = true;
				this.OnDataFormatted(EventArgs.Empty);
				return;
			}

			this.data = data;

			this.formatterThread = new Thread(new ThreadStart(this.Begin));
			this.formatterThread.Name = "HexFormatter";
			this.formatterThread.CurrentCulture = ServiceManager.CultureInfo;
			this.formatterThread.Start();
		}

		public void StopFormatting()
		{
			// Begin polls this flag once per byte. The flag is cleared again as soon as the worker
			// is no longer in the Running state.
			this.formatAborted = true;

			if (formatterThread != null)
				while (formatterThread.ThreadState == ThreadState.Running)
				{
				}

			this.formatterThread = null;

			this.formatAborted = false;
		}

		#region Events
		public event EventHandler PageFormatDone
		{
			add
			{
				this.pageFormatHandler += value;
			}
			remove
			{
				this.pageFormatHandler -= value;
			}
		}

		public event EventHandler DataFormatDone
		{
			add
			{
				this.dataFormatHandler += value;
			}
			remove
			{
				this.dataFormatHandler -= value;
			}
		}
		#endregion
		#endregion

		#region Private methods
		/// <summary>
		/// Runs on the worker thread, so an exception thrown here does not reach the caller of
		/// Format.
		/// </summary>
		private void Begin()
		{
			try
			{
				int dataLength = data.Length;
				this.addressWidth = GetAddressWidth(dataLength);
				// Pre-sizes the builder for whole rows. For example, 100 bytes make 7 rows of 72,
				// which is 504 characters.
				int capacity = (int)(this.RowWidth * Math.Ceiling((double)dataLength / (double)this.RowBytesCount));
				// The address is padded to its width plus the spacing, for example "{0,-4:X2}" for
				// 2-digit addresses.
				string addrFormat = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}:X{1}}}", this.addressWidth + this.spacesAfterAddress, this.addressWidth);
				// The byte format "{0,-3:X2}" already puts one space after each byte, so the gaps
				// here get only the remaining spaces.
				string spcHex = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}}}", this.spacesBetweenHexCols - this.spacesBetweenBytes);
				string spcTxt = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}}}", this.spacesBeforeText - this.spacesBetweenBytes);
				string byteFormat = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}:X2}}", this.spacesBetweenBytes + 2);

				StringBuilder sbr = new StringBuilder(capacity);
				StringBuilder sbrHex = new StringBuilder(this.HexPartWidth);
				StringBuilder sbrTxt = new StringBuilder(this.TxtPartWidth);

				int i = -1;
				byte byteCnt = 0;
				byte colCnt = 0;
				int pageLineCnt = 0;
				while (++i < dataLength && !this.formatAborted && this.formatterThread == System.Threading.Thread.CurrentThread)
				{
					sbrHex.AppendFormat(byteFormat, data[i]);

					// Add text representation of the byte value and
					// check for substitution char.
					char curChar = (char)data[i];
					sbrTxt.Append(this.CheckSubstitution(curChar));

					// If appended text representation of i byte
					// is the last in the column, append spacesBetweenHexCols.
					colCnt++;

					// If appended byte is the last in the row.
					if (++byteCnt == this.rowBytesCount)
					{
						// Insert address of first symbol 1 row to the string builder.
						sbr.AppendFormat(addrFormat, i - this.rowBytesCount + 1);

						// Add spaces before text values
						sbrHex.AppendFormat(spcTxt, "");

						// Insert hex valies to the string builder.
						sbr.Append(sbrHex.ToString());
						sbrHex.Remove(0, sbrHex.Length);

						// Insert charater values to the string builder.
						sbrTxt.Append(Environment.NewLine);
						sbr.Append(sbrTxt.ToString());
						sbrTxt.Remove(0, sbrTxt.Length);

						// pageLineCnt is never reset, so this publishes the first 100 rows only
						// once. Later rows appear only when formatting completes.
						if (++pageLineCnt == this.pageLinesCount)
						{
							formattedText = sbr.ToString();
							this.OnPageFormatted(EventArgs.Empty);
						}

						// Reset bytes and column counters.
						byteCnt = 0;
						colCnt = 0;
					}
					else if (colCnt == columnBytesCount)
					{
						// Add spaces between columns
						sbrHex.AppendFormat(spcHex, "");
						colCnt = 0;
					}
				}

				// Abort foramtting if occured.
				if (this.formatAborted)
				{
					// An aborted run leaves FormattedText empty and raises no DataFormatDone.
					formattedText = string.Empty;
					return;
				}
				if (this.formatterThread != System.Threading.Thread.CurrentThread)
					return;

				// Format residual bytes to string here.
				if (sbrHex.Length > 0)
				{
					// Insert address of first symbol 1 row to the string builder.
					sbr.AppendFormat(addrFormat, dataLength - sbrTxt.Length);

					// Add last hex values.
					string spcHexLast = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}}}", sbrHex.Capacity - sbrHex.Length);
					// Pads the short row to sbrHex.Capacity, which stays at HexPartWidth, so its
					// text lines up with full rows. For example, 4 bytes take 12 characters plus
					// 38 spaces. The row's address is dataLength minus the residual count, and the
					// row gets no line break.
					sbrHex.AppendFormat(spcHexLast, "");
					sbr.Append(sbrHex.ToString());
					sbrHex.Remove(0, sbrHex.Length);

					// Add last charater values.
					sbr.Append(sbrTxt.ToString());
					sbrTxt.Remove(0, sbrTxt.Length);
				}

				// Notify about day work done.
				this.formatDone = true;
				formattedText = sbr.ToString();
				this.OnDataFormatted(EventArgs.Empty);
			}
			catch (OutOfMemoryException exc)
			{
				ServiceManager.SyncInvoke.BeginInvoke((ThreadStart)delegate { throw new MessageException(ErrorsRes.OutOfMemoryMessage, exc); }, null);
			}
		}

		/// <summary>
		/// Handlers run through SyncInvoke. Invoke blocks the worker until they return, so
		/// FormattedText does not change while they read it.
		/// </summary>
		private void OnPageFormatted(EventArgs e)
		{
			if (!this.formatAborted && this.pageFormatHandler != null)
			{
				if (ServiceManager.SyncInvoke.InvokeRequired)
				{
					ServiceManager.SyncInvoke.Invoke(pageFormatHandler, new object[] { this, e });
				}
				else
					pageFormatHandler(this, e);
			}
		}

		private void OnDataFormatted(EventArgs e)
		{
			if (!this.formatAborted && this.dataFormatHandler != null)
			{
				if (ServiceManager.SyncInvoke.InvokeRequired)
				{
					ServiceManager.SyncInvoke.Invoke(dataFormatHandler, new object[] { this, e });
				}
				else
					dataFormatHandler(this, e);
			}
			// This reset happens even when no handler ran.
			this.formatDone = false;
		}

		/// <summary>
		/// Hex digits needed for the highest offset: up to 255 bytes gives 2, up to 65535 gives 4,
		/// and anything larger gives 8.
		/// </summary>
		private static byte GetAddressWidth(int length)
		{
			if (length <= 0xff)
				return 2;
			else if (length <= 0xffff)
				return 4;
			else
				return 8;
		}

		private char CheckSubstitution(char ch)
		{
			int charValue = ch;
			// Characters below 0x20, DEL and above are shown as substitutionChar.
			if (charValue < 0x20 || charValue > 0x7e)
				return this.substitutionChar;
			return ch;
		}
		#endregion
	}
}
