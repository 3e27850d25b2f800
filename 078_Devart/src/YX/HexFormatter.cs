using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Threading;

using Devart.Shell;

namespace YX
{
	internal sealed class HexFormatter : IDisposable
	{
		#region Fields

		private int offsetSize;
		private byte[] data = null;
		private byte offsetSpacing = 2;//blanks after the offset
		private byte blockSpacing = 2;//blanks between blocks
		private byte asciiSpacing = 2;//blanks before the ASCII part
		private byte byteSpacing = 1;//blanks after each byte
		private byte bytesPerLine = 16;//number of bytes in a line
		private byte bytesPerBlock = 8;//number of bytes in a block
		private byte updateInterval = 100;//number of lines before the update event
		private char unprintableChar = '.';
		private volatile Thread thread = null;
		private bool finished=false;
		private volatile bool cancelled = false;
		private string text = String.Empty;
		#endregion Fields

		#region Constructor

		public HexFormatter()
		{
		}

		#endregion Constructor

		#region IDisposable Members

		public void Dispose()
		{
			StopFormatting();
		}

		#endregion

		#region Methods

		public void Format(byte[] bytes)
		{
			this.StopFormatting();
			this.finished = false;
			this.text = String.Empty;
			// Empty or null input finishes synchronously on the caller's thread with empty text.
			if (bytes == null || bytes.Length == 0)
			{
				this.finished = true;
				this.OnFinish(EventArgs.Empty);
				return;
			}
			this.data = bytes;
			this.thread = new Thread(new ThreadStart(this.FormatData));
			this.thread.Name = "HexFormatter";
			this.thread.CurrentCulture = ServiceManager.CultureInfo;
			this.thread.Start();
		}

		public void StopFormatting()
		{
			// The worker polls this flag; it is cleared again once the thread is no longer
			// Running, so the next Format starts uncancelled.
			this.cancelled = true;
			if (this.thread != null)
			{
				while (this.thread.ThreadState == ThreadState.Running);
			}
			this.thread = null;
			this.cancelled = false;
		}

		#region Formatting

		/// <summary>
		/// Method formats the string of bytes
		/// </summary>
		private void FormatData()
		{
			try
			{
				//get the number of bytes to format
				int length = this.data.Length;
				// Offset digits grow with the data: 2 up to 255 bytes, 4 up to 65535, otherwise 8.
				// LineLength depends on this, so it must be set before capacity is computed.
				this.offsetSize = CalcOffsetSize(length);
				//the capacity of the result is the line length multiplied by the number of lines
				int capacity = this.LineLength
					* (int)Math.Ceiling((double)length / this.BytesPerLine);
				//this string contains the format for the offset of the line
				string offsetFormat = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}:X{1}}}", this.offsetSize + this.offsetSpacing, offsetSize);
				//This string is used to separate the blocks of bytes.
				string blockSeparator = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}}}", this.blockSpacing - this.byteSpacing);
				//This string is used to separate the bytes string from ascii string.
				string asciiSeparator = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}}}", this.asciiSpacing - this.byteSpacing);
				//This string is used to format the byte as two hex digits followed by blanks
				string byteFormat = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}:X2}}", this.byteSpacing + 2);
				//StringBuilder is used here to increase the performance
				StringBuilder result = new StringBuilder(capacity);
				//Allocate memory for the formatted bytes of a line
				StringBuilder hexLine = new StringBuilder(this.DataWidth);
				//Allocate memory for the ASCII part of a line
				StringBuilder asciiLine = new StringBuilder(this.AsciiWidth);
				int i = -1;
				byte lineBytes = 0;
				byte blockBytes = 0;
				int lines = 0;
				// Pre-increment keeps i the index of the byte just appended; cancellation is
				// polled once per byte.
				while (++i < length && this.IsCurrentRun())
				{
					//convert hex byte to two digited hex string
					hexLine.AppendFormat(byteFormat, this.data[i]);
					//Convert ascii byte to letter
					char c = (char)this.data[i];

					//if symbol isn't printable replace it
					asciiLine.Append(this.ToPrintable(c));
					blockBytes++;
					//if line is complete, copy the offset and strings to the result
					if (++lineBytes == this.bytesPerLine)
					{
						// The offset of the line's first byte; the literal 15 equals bytesPerLine
						// - 1 only while bytesPerLine stays 16.
						result.AppendFormat(offsetFormat, i - 15);
						hexLine.AppendFormat(asciiSeparator, "");
						result.Append(hexLine.ToString());
						hexLine.Remove(0, hexLine.Length);

						asciiLine.Append(Environment.NewLine);
						result.Append(asciiLine.ToString());
						asciiLine.Remove(0, asciiLine.Length);

						//if is time to update the text
						if (++lines == this.updateInterval && this.IsCurrentRun())
						{
							this.text = result.ToString();
							this.OnUpdate(EventArgs.Empty);
						}
						lineBytes = 0;
						blockBytes = 0;
					}
					//insert additional blank between blocks to increase readability
					else if (blockBytes == this.bytesPerBlock)
					{
						hexLine.AppendFormat(blockSeparator, "");
						blockBytes = 0;
					}
				}
				//if the operation was cancelled, clear the results
				if (!this.IsCurrentRun())
				{
					if (this.thread == null)
						this.text = String.Empty;
					return;
				}
				//if some bytes are left insert them into results
				if (hexLine.Length > 0)
				{
					// Offset of the partial last line: asciiLine still holds one char per leftover
					// byte, so for 20 bytes this gives 20 - 4 = 16.
					result.AppendFormat(offsetFormat, length - asciiLine.Length);
					// Pads the short hex part out to the builder's capacity so the ASCII column
					// lines up with full lines.
					string padding = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}}}", hexLine.Capacity - hexLine.Length);
					hexLine.AppendFormat(padding, "");
					result.Append(hexLine.ToString());
					hexLine.Remove(0, hexLine.Length);
					result.Append(asciiLine.ToString());
					asciiLine.Remove(0, asciiLine.Length);
				}
				//notify, that all work is done
				this.finished = true;
				this.text = result.ToString();
				this.OnFinish(EventArgs.Empty);
			}
			catch (OutOfMemoryException ex)
			{
				((ISynchronizeInvoke)ServiceManager.SyncInvoke).BeginInvoke((ThreadStart)delegate { throw new MessageException(Devart.Shell.ErrorsRes.OutOfMemoryMessage, ex); }, null);
			}
		}

		/// <summary>
		/// Calcs the size of the offset according to the number of bytes in the string
		/// </summary>
		/// <param name="length">Number of bytes in the string</param>
		private static byte CalcOffsetSize(int length)
		{
			if (length <= 255) return 2;
			else if (length <= ushort.MaxValue) return 4;
			return 8;
		}

		private bool IsCurrentRun()
		{
			return !this.cancelled && this.thread == Thread.CurrentThread;
		}

		/// <summary>
		/// Converts to printable char. if symbol isn't  printable returns '.'
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		private char ToPrintable(char c)
		{
			int code = c;
			// Control codes and bytes from 127 up are replaced.
			if (code < 32 || code >= 127)
				return this.unprintableChar;
			return c;
		}
		#endregion Formatting

		#endregion Methods

		#region Properties
		//the amount of blanks after the offset value
		public byte OffsetSpacing
		{
			get { return offsetSpacing; }
		}
		//the amount of blanks between blocks
		public byte BlockSpacing
		{
			get { return blockSpacing; }
		}
		//the amount of blanks before the ASCII chars
		public byte AsciiSpacing
		{
			get { return asciiSpacing; }
		}
		//the amount of blanks after each byte
		public byte ByteSpacing
		{
			get { return byteSpacing; }
		}
		//number of bytes in a line
		public byte BytesPerLine
		{
			get { return bytesPerLine; }
		}
		//number of bytes in a block
		public byte BytesPerBlock
		{
			get { return bytesPerBlock; }
		}
		//size of the offset in characters
		public int OffsetSize
		{
			get { return this.offsetSize; }
		}

		#region Calculated

		//number of blocks in a line
		public byte BlocksPerLine { get { return (byte)(BytesPerLine / BytesPerBlock); } }

		//number of characters in the hex part of a line
		public byte DataWidth { get { return (byte)(BytesPerLine * 2 + BlockSpacing + ByteSpacing * (BytesPerBlock - 1) * BlocksPerLine + AsciiSpacing); } }
		//number of characters in the ASCII part of a line including the new line characters
		public byte AsciiWidth { get { return (byte)(BytesPerLine + Environment.NewLine.Length); } }
		//total number of characters in a line
		public byte LineLength { get { return (byte)(offsetSize + offsetSpacing + DataWidth + AsciiWidth); } }
		#endregion Calculated

		public string FormattedText
		{ //get the processed data string
			get { return text; }
		}
		public bool IsFinished
		{ //formatting is complete and was not cancelled
			get { return finished && !cancelled; }
		}

		#endregion Properties

		#region Events
		private EventHandler updateHandler = null;
		private EventHandler finishHandler = null;

		public event EventHandler UpdateEvent
		{
			add { this.updateHandler += value; }
			remove { this.updateHandler -= value; }
		}

		public event EventHandler FinishEvent
		{
			add { this.finishHandler += value; }
			remove { this.finishHandler -= value; }
		}

		private void OnUpdate(EventArgs e)
		{
			if (!this.cancelled && this.updateHandler != null)
			{
				// Handlers run on the thread behind ServiceManager.SyncInvoke; Invoke blocks the
				// worker until they return.
				ISynchronizeInvoke syncInvoke = (ISynchronizeInvoke)ServiceManager.SyncInvoke;
				if (syncInvoke.InvokeRequired)
				{
					syncInvoke.Invoke(this.updateHandler, new object[] { this, e });
					return;
				}
				this.updateHandler(this, e);
			}
		}

		private void OnFinish(EventArgs e)
		{
			if (!this.cancelled && this.finishHandler != null)
			{
				ISynchronizeInvoke syncInvoke = (ISynchronizeInvoke)ServiceManager.SyncInvoke;
				if (syncInvoke.InvokeRequired)
					syncInvoke.Invoke(this.finishHandler, new object[] { this, e });
				else
					this.finishHandler(this, e);
			}
			// Reset after notifying, so IsFinished is true only while finish handlers run.
			this.finished = false;
		}
		#endregion Events
	}
}
