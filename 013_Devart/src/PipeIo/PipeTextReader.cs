/*
 * Turns a series of char chunks pushed by a writer thread into a TextReader that another thread
 * reads, without copying the chunks. Write stores the caller's array and the window to read in it,
 * then blocks until the reader has consumed that window. The reader reads straight out of the
 * array. When it reaches the window end, it signals the writer and waits for the next chunk or for
 * the end of the stream. EndWriting and Fail release the waits, and Fail also stores an exception
 * that later reader calls rethrow.
 */
using System;
using System.IO;
using System.Threading;
using System.Text;
using System.Runtime.CompilerServices;

namespace PipeIo {
	internal class PipeTextReader : 
		TextReader
		, ChunkIo.IChunkSink
	{
		#region Private fields

		/// <summary>
		/// Absolute index into internalBuffer, not an offset within the block; it runs from
		/// blockPosition up to CurrentBlockEnd.
		/// </summary>
		private int readPosition;
		/// <summary>
		/// blockPosition and blockSize mark the window of internalBuffer given by the last Write;
		/// for Write(arr, 4, 3) the window is indexes 4 to 6 and CurrentBlockEnd is 7.
		/// </summary>
		private int blockSize;
		private int blockPosition;
		/// <summary>
		/// The writer's own array, held by reference, so its contents are read in place while Write
		/// is blocked.
		/// </summary>
		private char[] internalBuffer;
		/// <summary>
		/// False until the first block; it tells Write whether the reader waits on
		/// dataAvailableEvent rather than on waitForDataEvent.
		/// </summary>
		private bool dataAvailable = false;
		private bool endOfStream = false;
		private Exception exception = null;

		private AutoResetEvent readDoneEvent = new AutoResetEvent (false);
		private AutoResetEvent dataAvailableEvent = new AutoResetEvent (false);
		/// <summary>
		/// Manual reset: once the first Write, EndWriting or Fail sets it, it stays set, so
		/// DataAvailablePoint blocks only before then.
		/// </summary>
		private ManualResetEvent waitForDataEvent = new ManualResetEvent (false);
		private object syncRoot = new object ();

		#endregion

		#region Constructor

		[MethodImpl (MethodImplOptions.NoInlining)]
		public PipeTextReader ()
		{
		}

		#endregion

		#region Private and internal methods, properties

		[MethodImpl (MethodImplOptions.NoInlining)]
		private int Get_StreamPosition ()
		{
			CheckThrowException ();
			return readPosition;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void Set_StreamPosition (int value)
		{
			if (internalBuffer != null && value > internalBuffer.Length) {
				throw new ArgumentException (String.Format ("{0} exeeds {1}", "readPosition", "internalBuffer"));
			}
			CheckThrowException ();
			readPosition = value;
			// Reaching the window end hands control back, so the blocked Write returns and the
			// reader waits here for the next Write or EndWriting; in the example above, moving
			// from 6 to 7 takes this branch.
			if (internalBuffer == null || readPosition == CurrentBlockEnd) {
				readDoneEvent.Set ();
				CheckThrowException ();
				dataAvailableEvent.WaitOne ();
			}
		}

		private int CurrentBlockEnd {
			[MethodImpl (MethodImplOptions.NoInlining)]
			get { return blockPosition + blockSize; }
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private char[] Get_Buffer ()
		{
			return internalBuffer;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void DataAvailablePoint ()
		{
			this.CheckThrowException ();
			waitForDataEvent.WaitOne ();
			this.CheckThrowException ();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void CheckThrowException ()
		{
			if (exception != null) {
				throw exception;
			}
		}
		#endregion

		#region Public methods

		[MethodImpl (MethodImplOptions.NoInlining)]
		public override int Peek ()
		{
			DataAvailablePoint ();
			// After end of stream the position stays at the last window's end, so this returns -1;
			// it does too when EndWriting comes before any Write, since the window is then 0 to 0.
			if (Get_StreamPosition () < CurrentBlockEnd)
				return internalBuffer [Get_StreamPosition ()];
			else
				return -1;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public override int Read ()
		{
			DataAvailablePoint ();
			if (Get_StreamPosition () < CurrentBlockEnd) {
				// The char is taken first because Set_StreamPosition may block and come back after
				// the writer reused the array or a newer block replaced the fields.
				int position = Get_StreamPosition ();
				char value = internalBuffer [position];
				Set_StreamPosition (position + 1);
				return value;
			}
			else
				return -1;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public override int Read (char[] buffer, int index, int count)
		{
			int Readed = 0;
			do {
				DataAvailablePoint ();
				// Takes what is left of the window, capped by count; later passes run on the next
				// block because Set_StreamPosition below waits for it, so count 5 over a 3-char
				// block copies 3, then 2 from the next block.
				int bytes = Math.Min (count, CurrentBlockEnd - Get_StreamPosition ());

				if (bytes > 0) {
					Array.Copy (internalBuffer, readPosition, buffer, index, bytes);
					Set_StreamPosition (Get_StreamPosition () + bytes);
					Readed += bytes;
					count -= bytes;
					index += bytes;
				}
			} while  (count > 0 && !endOfStream);
			return Readed;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public override int ReadBlock (char[] buffer, int index, int count)
		{
			// Read already loops until count is filled or the stream has ended, which is what
			// ReadBlock needs.
			return Read (buffer, index, count);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public override string ReadToEnd ()
		{
			StringBuilder builder = new StringBuilder ();
			do {
				DataAvailablePoint ();
				// Stop once the writer has ended and nothing of the last window is left; otherwise
				// append the rest and move to the window end, which waits for the next block.
				if (endOfStream && Get_StreamPosition () == CurrentBlockEnd) {
					break;
				}
				builder.Append (internalBuffer, Get_StreamPosition (), CurrentBlockEnd - Get_StreamPosition ());
				Set_StreamPosition (CurrentBlockEnd);
			} while (!endOfStream);
			return builder.ToString ();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void Write (char[] buffer, int index, int count)
		{
			if (count == 0) {
				return;
			}
			internalBuffer = buffer;
			blockSize = count;
			blockPosition = index;
			Set_StreamPosition (index);
			// The first block releases the reader through waitForDataEvent; setting
			// dataAvailableEvent then too would leave a pending signal that lets the reader's
			// first end-of-window wait pass before a second block arrives.
			if (dataAvailable) {
				dataAvailableEvent.Set ();
			}
			dataAvailable = true;
			waitForDataEvent.Set ();
			CheckThrowException ();
			if (internalBuffer.Length != 0) {
				// Blocks until the reader reaches the window end, so buffer can be reused once
				// this returns.
				readDoneEvent.WaitOne ();
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void EndWriting ()
		{
			// The flag is set before the events so the released reader sees it.
			endOfStream = true;
			waitForDataEvent.Set ();
			dataAvailableEvent.Set ();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void Fail (Exception exc)
		{
			// Stores the exception first, then wakes every wait on either side; reader calls that
			// follow throw it through CheckThrowException.
			exception = exc;
			readDoneEvent.Set ();
			dataAvailableEvent.Set ();
			waitForDataEvent.Set ();
		}

		#endregion
	}
}
