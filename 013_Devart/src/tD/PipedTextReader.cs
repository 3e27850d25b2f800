/*
 * Links one writing thread to one reading thread, handing each written char array to the reader
 * without copying. WriteBuffer installs a chunk and blocks until the reader reaches its end. The
 * reader then signals bufferConsumed and waits on bufferAvailable for the next chunk or for
 * Complete. dataReady opens once, on the first chunk or on completion, and stays open. Fail stores
 * an exception that later calls rethrow, and it wakes every waiter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Text;

namespace tD
{
	class PipedTextReader : TextReader
	{
		private int readPosition;

		private int bufferOffset;

		private int bufferCount;

		private char[] internalBuffer;

		private bool isCompleted;

		private readonly TextWriter writer;

		/// <summary>
		/// This stays false until the first chunk arrives, so that chunk is announced only through
		/// dataReady. Every later chunk also releases the reader that is blocked on
		/// bufferAvailable.
		/// </summary>
		private bool hasBuffer;

		private Exception error = null;
		
		private AutoResetEvent bufferConsumed = new AutoResetEvent(false);

		private AutoResetEvent bufferAvailable = new AutoResetEvent(false);

		private ManualResetEvent dataReady = new ManualResetEvent(false);
		
		private object syncRoot = new object();
		
		public PipedTextReader()
		{
			this.writer = new PipedTextWriter(this);
			return;
		}
		
		public TextWriter GetWriter()
		{
			return this.writer;
		}
		
		private int GetReadPosition()
		{
			this.ThrowIfFailed();
			return this.readPosition;
		}
		
		private void SetReadPosition(int position)
		{
			if (this.internalBuffer != null && position > this.internalBuffer.Length)
			{
				throw new ArgumentException("readPosition exeeds internalBuffer");
			}
			this.ThrowIfFailed();
			this.readPosition = position;
			// A null array, or a position at the chunk end, means the reader holds nothing more.
			// It tells the writer, then blocks until the next chunk, Complete or Fail.
			if (this.internalBuffer == null || this.readPosition == this.GetBufferEnd())
			{
				this.bufferConsumed.Set();
				this.ThrowIfFailed();
				this.bufferAvailable.WaitOne();
			}
			return;
		}
		
		private int GetBufferEnd()
		{
			return this.bufferOffset + this.bufferCount;
		}
		
		private void WaitForData()
		{
			this.ThrowIfFailed();
			this.dataReady.WaitOne();
			this.ThrowIfFailed();
			return;
		}
		
		private void ThrowIfFailed()
		{
			if (this.error != null)
			{
				throw this.error;
			}
			return;
		}
		
		public override int Peek()
		{
			this.WaitForData();
			if (this.GetReadPosition() >= this.GetBufferEnd())
			{
				return -1;
			}
			else
			{
				return this.internalBuffer[this.GetReadPosition()];
			}
		}
		
		public override int Read()
		{
			this.WaitForData();
			if (this.GetReadPosition() >= this.GetBufferEnd())
			{
				return -1;
			}
			else
			{
				char[] array = this.internalBuffer;
				int num = this.GetReadPosition();
				char result = array[num];
				// Take the character before advancing, because the hand-off can block here until
				// the writer refills the array or the next chunk replaces internalBuffer.
				this.SetReadPosition(num + 1);
				return result;
			}
		}
		
		public override int Read(char[] buffer, int index, int count)
		{
			int total = 0;
			do
			{
				this.WaitForData();
				// Example: with chunks of 3 and then 5 chars and a count of 6, this copies 3 chars
				// and blocks in SetReadPosition until the second chunk arrives. It then copies 3
				// of that chunk's 5 chars and returns 6.
				int num = Math.Min(count, this.GetBufferEnd() - this.GetReadPosition());
				if (num > 0)
				{
					Array.Copy(this.internalBuffer, this.readPosition, buffer, index, num);
					this.SetReadPosition(this.GetReadPosition() + num);
					total += num;
					count -= num;
					index += num;
				}
			}
			while (count > 0 && !this.isCompleted);
			return total;
		}
		
		public override int ReadBlock(char[] buffer, int index, int count)
		{
			return this.Read(buffer, index, count);
		}
		
		public override string ReadToEnd()
		{
			StringBuilder obj = new StringBuilder();
			do
			{
				this.WaitForData();
				// If no chunk was ever written, the position and end are both 0, so completion
				// yields an empty string.
				if (this.isCompleted && this.GetReadPosition() == this.GetBufferEnd())
				{
					break;
				}
				obj.Append(this.internalBuffer, this.GetReadPosition(), this.GetBufferEnd() - this.GetReadPosition());
				this.SetReadPosition(this.GetBufferEnd());
			}
			while (!this.isCompleted);
			return obj.ToString();
		}
		
		public void WriteBuffer(char[] buffer, int offset, int count)
		{
			if (count == 0)
			{
				return;
			}
			this.internalBuffer = buffer;
			this.bufferCount = count;
			this.bufferOffset = offset;
			// The position is reset before bufferAvailable is set. The reader woken inside
			// SetReadPosition therefore resumes at the new chunk's start, not at the old end.
			this.SetReadPosition(this.bufferOffset);
			if (this.hasBuffer)
			{
				this.bufferAvailable.Set();
			}
			this.hasBuffer = true;
			this.dataReady.Set();
			this.ThrowIfFailed();
			if (this.internalBuffer.Length != 0)
			{
				// The writer blocks until the reader has taken every char, so the caller can reuse
				// the array on return. FlushPending relies on this when it resets pendingCount.
				this.bufferConsumed.WaitOne();
			}
			return;
		}
		
		public void Complete()
		{
			// Setting bufferAvailable releases a reader that finished the last chunk, and setting
			// dataReady releases one that never received any.
			this.isCompleted = true;
			this.dataReady.Set();
			this.bufferAvailable.Set();
			return;
		}
		
		public void Fail(Exception exception)
		{
			this.error = exception;
			this.bufferConsumed.Set();
			this.bufferAvailable.Set();
			this.dataReady.Set();
			return;
		}

		private class PipedTextWriter : TextWriter
		{
			private readonly PipedTextReader reader;

			private char[] pendingChars;

			private int pendingCount;

			public override Encoding Encoding
			{
				get
				{
					throw new NotImplementedException();
				}
			}

			public PipedTextWriter(PipedTextReader reader)
			{
				this.reader = reader;
			}

			public override void Write(char[] buffer, int index, int count)
			{
				// Pending single chars are sent first to keep the write order. The caller's array
				// then goes to the reader as it is, and this call returns only after the array has
				// been read.
				this.FlushPending();
				this.PassToReader(buffer, index, count);
			}

			public override void Write(char value)
			{
				if (this.pendingChars == null)
				{
					this.pendingChars = new char[1024];
				}
				this.pendingChars[this.pendingCount++] = value;
				if (this.pendingCount >= 1024)
				{
					this.FlushPending();
				}
			}

			private void FlushPending()
			{
				if (this.pendingCount > 0)
				{
					this.PassToReader(this.pendingChars, 0, this.pendingCount);
					this.pendingCount = 0;
				}
			}

			public override void Flush()
			{
				this.FlushPending();
			}

			public override void Close()
			{
				this.Flush();
				this.reader.Complete();
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					this.Close();
				}
			}

			private void PassToReader(char[] buffer, int offset, int count)
			{
				this.reader.WriteBuffer(buffer, offset, count);
			}
		}
	}
}
