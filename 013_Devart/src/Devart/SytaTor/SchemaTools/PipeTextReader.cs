/*
 * Links a producer writing through Writer to a consumer reading this TextReader, one handed-over
 * array at a time. The writing thread blocks in WriteBuffer until the reader moves past that
 * array's end. The reader blocks in WaitForData until the first array arrives, and again at each
 * array end inside the ReadPosition setter until the next array or Complete. Single chars are
 * gathered in a 1024-char batch before being handed over. Closing or disposing the writer calls
 * Complete, and SetException wakes both sides so later reader calls throw that exception.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;

namespace Devart.SytaTor.SchemaTools
{
	internal class PipeTextReader : TextReader
	{
		private class PipeTextWriter : TextWriter
		{
			private readonly PipeTextReader _reader;
			private char[] _charBuffer;
			private int _charCount;

			/// <summary>
			/// Any caller that asks this writer for its encoding gets a NotSupportedException.
			/// </summary>
			public override Encoding Encoding { get { throw new NotSupportedException(); } }

			public PipeTextWriter(PipeTextReader parent)
			{
				this._reader = parent;
			}

			/// <summary>
			/// Flushes the single-char batch first, so characters keep their order when both kinds
			/// of write are mixed.
			/// </summary>
			public override void Write(char[] buffer, int index, int count)
			{
				FlushCharBuffer();
				WriteToReader(buffer, index, count);
			}

			/// <summary>
			/// At 1024 collected chars the batch goes to the reader, and this call blocks until the
			/// batch is read. Fewer chars wait for Flush, Close or an array write.
			/// </summary>
			public override void Write(char value)
			{
				if (_charBuffer == null)
					_charBuffer = new char[1024];

				_charBuffer[_charCount++] = value;
				if (_charCount >= 1024)
					FlushCharBuffer();
			}

			private void FlushCharBuffer()
			{
				if (_charCount > 0)
				{
					WriteToReader(_charBuffer, 0, _charCount);
					_charCount = 0;
				}
			}

			public override void Flush()
			{
				this.FlushCharBuffer();
			}

			/// <summary>
			/// Flushing first means Complete cannot cut off text still waiting in the batch.
			/// </summary>
			public override void Close()
			{
				this.Flush();
				_reader.Complete();
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
					Close();
			}

			/// <summary>
			/// Passes the caller's array itself, not a copy, so the reader reads straight from it.
			/// </summary>
			private void WriteToReader(char[] buffer, int index, int count)
			{
				_reader.WriteBuffer(buffer, index, count);
			}
		}

		private int _readPosition;
		private int _bufferOffset;
		private int _bufferCount;
		private char[] _buffer;
		private bool _completed;
		/// <summary>
		/// Set by the reader when it reaches BufferEnd. WriteBuffer waits on it.
		/// </summary>
		private AutoResetEvent _bufferConsumedEvent = new AutoResetEvent(false);
		private bool _hasBuffer;
		/// <summary>
		/// Set by WriteBuffer for every array after the first, and by Complete. The reader waits on
		/// it at an array end.
		/// </summary>
		private AutoResetEvent _nextBufferEvent = new AutoResetEvent(false);
		/// <summary>
		/// Manual reset: once set by the first array or by Complete it stays set, so WaitForData
		/// only blocks before any data exists.
		/// </summary>
		private ManualResetEvent _dataAvailableEvent = new ManualResetEvent(false);
		private Exception _exception;
		private readonly TextWriter _writer;
		private Object _syncRoot = new Object();

		public PipeTextReader()
		{
			this._writer = new PipeTextWriter(this);
		}

		public TextWriter Writer
		{
			get { return this._writer; }
		}

		private int ReadPosition
		{
			get
			{
				ThrowIfFailed();
				return this._readPosition;
			}
			// Reaching BufferEnd marks the array consumed and blocks the reader until the next
			// array or Complete. Example: with 3 chars at offset 0, the Read() that takes index 2
			// sets position 3 (BufferEnd) and returns only after that wait.
			set
			{
				if (this._buffer != null && value > this._buffer.Length)
					throw new ArgumentException("readPosition exeeds internalBuffer");

				ThrowIfFailed();
				this._readPosition = value;
				if (this._buffer == null || this._readPosition == this.BufferEnd)
				{
					this._bufferConsumedEvent.Set();
					this.ThrowIfFailed();
					this._nextBufferEvent.WaitOne();
				}
			}
		}

		private int BufferEnd
		{
			get { return this._bufferOffset + this._bufferCount; }
		}

		private void WaitForData()
		{
			this.ThrowIfFailed();
			this._dataAvailableEvent.WaitOne();
			this.ThrowIfFailed();
		}

		private void ThrowIfFailed()
		{
			if (this._exception != null)
				throw this._exception;
		}

		public override int Peek()
		{
			this.WaitForData();
			if (this.ReadPosition < this.BufferEnd)
				return this._buffer[this.ReadPosition];
			else
				return -1;
		}

		public override int Read()
		{
			WaitForData();
			if (this.ReadPosition < this.BufferEnd)
			{
				var buffer = this._buffer;
				var ix = this.ReadPosition;
				var value = buffer[ix];
				this.ReadPosition = ix + 1;
				return value;
			}
			else
				return -1;
		}

		/// <summary>
		/// Loops until count chars have been copied or Complete has been called, so one call can
		/// span several written arrays.
		/// </summary>
		public override int Read(char[] buffer, int index, int count)
		{
			int res = 0;
			do
			{
				this.WaitForData();
				var read = Math.Min(count, BufferEnd - ReadPosition);

				if (read > 0)
				{
					Array.Copy(this._buffer, this._readPosition, buffer, index, read);
					this.ReadPosition = ReadPosition + read;
					res += read;
					count -= read;
					index += read;
				}
			} while (count > 0 && !this._completed);

			return res;
		}

		public override int ReadBlock(char[] buffer, int index, int count)
		{
			return this.Read(buffer, index, count);
		}

		/// <summary>
		/// Appends what is left of each array. It stops once the writer has completed and nothing
		/// remains unread.
		/// </summary>
		public override string ReadToEnd()
		{
			var res = new StringBuilder();
			do
			{
				this.WaitForData();
				if (_completed && ReadPosition == BufferEnd)
					break;
				res.Append(_buffer, ReadPosition, BufferEnd - ReadPosition);
				ReadPosition = BufferEnd;
			} while (!_completed);

			return res.ToString();
		}

		/// <summary>
		/// Empty writes are dropped, so they neither wake the reader nor block. Setting
		/// ReadPosition to index never blocks here because count &gt; 0 keeps it short of
		/// BufferEnd. Example: index 4 and count 10 give BufferEnd 14.
		/// </summary>
		public void WriteBuffer(char[] buffer, int index, int count)
		{
			if (count == 0)
				return;

			this._buffer = buffer;
			this._bufferCount = count;
			this._bufferOffset = index;
			this.ReadPosition = index;
			if (this._hasBuffer)
				this._nextBufferEvent.Set();

			this._hasBuffer = true;
			this._dataAvailableEvent.Set();
			this.ThrowIfFailed();

			// Holds the writer until the reader reaches BufferEnd or SetException fires, because
			// the reader reads from the caller's array.
			if (this._buffer.Length != 0)
				this._bufferConsumedEvent.WaitOne();
		}

		/// <summary>
		/// Wakes a reader that is waiting for first data or sitting at an array end. Read and
		/// ReadToEnd stop looping once _completed is true.
		/// </summary>
		public void Complete()
		{
			this._completed = true;
			this._dataAvailableEvent.Set();
			this._nextBufferEvent.Set();
		}

		/// <summary>
		/// Sets all three events so no thread stays blocked. The reader throws ex at its next
		/// ThrowIfFailed check.
		/// </summary>
		public void SetException(Exception ex)
		{
			this._exception = ex;
			this._bufferConsumedEvent.Set();
			this._nextBufferEvent.Set();
			this._dataAvailableEvent.Set();
		}
	}
}
