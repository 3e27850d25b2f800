/*
 * Runs an asynchronous secure channel over a connection. The constructor queues the bytes from
 * handshake.a() and starts a background read loop through delegate BeginInvoke. Each completed
 * read goes to the handshake object until it yields a protocol object, and from then on to that
 * protocol. Trailer bytes from each record land in a byte buffer that user reads drain, and
 * payload bytes are queued to be sent back. All writes share one ordered queue in which internal
 * messages go ahead of user writes, and one request is on the wire at a time. A failure closes the
 * connection, keeps the first error for the next user call, and signals each pending request that
 * has a result object.
 */
using System;
using System.Threading;
using System.Collections;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using Devart.Common;
using Devart.Cryptography.PKI;

namespace Devart.Security.SSL
{
	#region TSSLStream

	internal class SecureChannel: IDisposable
	{
		/// <summary>
		/// Guards only the pending error field. The queues and other state are guarded by
		/// lock(this).
		/// </summary>
		private object syncRoot = new object();

		/// <summary>
		/// Every background read uses this one buffer. Reads never overlap because the next read is
		/// started only at the end of OnReadCompleted.
		/// </summary>
		private const int READ_BUFFER_SIZE = 16384;

		private SocketWrapper sslStreamClass;
		private SslClientStream connection;
		private ConnectionBase asyncTcpClient;
		private q protocol;
		private l handshake;

		/// <summary>
		/// Requests waiting to be sent, in order. Internal entries are always kept at the front,
		/// ahead of user entries (see EnqueueWrite).
		/// </summary>
		private ArrayList sendQueue;
		/// <summary>
		/// Finished or failed requests that carry a result object. They stay here until EndWrite or
		/// OnShutdownWritten removes them, which is how those methods find a request after it has
		/// left sendQueue.
		/// </summary>
		private ArrayList completedSendQueue;
		/// <summary>
		/// The single request being sent. ProcessWriteQueue sets it, and the sending flag stays
		/// true until all of its bytes are written.
		/// </summary>
		private ai currentWrite;

		/// <summary>
		/// Holds the one pending user read set by BeginRead, and is cleared by EndRead.
		/// </summary>
		private ai userWriteRequest;

		private AsyncWriteResult asyncResultShutdown;

		private bool disposed = false;
		private bool sending;
		/// <summary>
		/// Set when a read returns zero bytes. After that, BeginRead throws once the buffer is
		/// empty.
		/// </summary>
		private bool hasPriorityData;
		private byte[] readBuffer;

		private Devart.Common.h readBufferStream;

		private System.Exception error; 

		private ManualResetEvent disposedEvent;
		/// <summary>
		/// Set when a Closing record arrives with a reply to send. It stops the read loop, rejects
		/// new writes, and closes the channel once no internal message is left at the head of the
		/// queue.
		/// </summary>
		private bool suppressErrorOnReceive;
		/// <summary>
		/// Created only for connections that are not RawSocket, which are the same connections that
		/// poll in CheckedStreamRead. Each place that waits on or sets it checks the same condition
		/// first.
		/// </summary>
		private AutoResetEvent waitEvent;

		private ReadDelegate begin_Read;
		private WriteDelegate begin_Write;

		public SecureChannel(SocketWrapper sslStreamClass, SslClientStream connection, SslOptions sslParameters)
		{
			readBufferStream = new Devart.Common.h(10, 65536);

			sendQueue = new ArrayList(2);
			completedSendQueue = new ArrayList(2);
			readBuffer = new byte[READ_BUFFER_SIZE];
			handshake = new l(this, sslParameters);
			this.sslStreamClass = sslStreamClass;
			this.connection = connection;
			this.asyncTcpClient = connection.GetConnection();
			this.disposed = false;
			this.currentWrite = null;
			this.userWriteRequest = null;
			begin_Read = new ReadDelegate(this.CheckedStreamRead);
			begin_Write = new WriteDelegate(this.WriteToSocket);
			if (!is_PlatformExNetwork(asyncTcpClient)) waitEvent = new AutoResetEvent(false);
			byte[] data = handshake.a();
			// Queued before the read loop starts, so these are the first bytes written.
			EnqueueWrite(data, 0, data.Length, null, AsyncWriteMode.InternalUse);
			try
			{
				// Each completion re-arms the loop at the end of OnReadCompleted.
				begin_Read.BeginInvoke(readBuffer, 0, READ_BUFFER_SIZE, new AsyncCallback(this.OnReadCompleted), null);
			}
			catch(Exception e)
			{
				CloseWithError(e);
			}
		}

		/// <summary>
		/// For connections that are not RawSocket, a zero-byte read turns into polling. It waits on
		/// waitEvent for 20, 40, 80… ms, doubling each time, until data arrives, the channel is
		/// disposed, or closing was requested. Writes and close set the event, which cuts a wait
		/// short. An exception closes the channel, and the count held at that point is returned,
		/// which is 0 when the failing read was inside the loop.
		/// </summary>
		private int CheckedStreamRead(byte[] bytes, int offset, int count)
		{
			int numBytes = 0;
			try
			{
				numBytes = asyncTcpClient.Read(bytes, offset, count);
				if (numBytes == 0 && !hasStreamSocket())
				{
					int waitTime = 20;
					do 
					{
						waitEvent.WaitOne(waitTime, false);
						numBytes = asyncTcpClient.Read(bytes, offset, count);
						waitTime*=2;
					} while (numBytes == 0 && (!disposed && !suppressErrorOnReceive));
				}
			}
			catch(Exception exception)
			{
				CloseWithError(exception);
			}

			return numBytes;
		}

		/// <summary>
		/// Reports the full count as sent, so OnWriteCompleted finishes a request after one call.
		/// </summary>
		private int WriteToSocket(byte[] bytes, int offset, int count)
		{
			asyncTcpClient.Write(bytes, offset, count);
			return count;
		}

		protected void OnReadCompleted(IAsyncResult result)
		{
			// The wait happens before the lock is taken, so user calls and write completions are
			// not blocked while it lasts.
			disposedEvent = readBufferStream.c();
			if (disposedEvent != null) disposedEvent.WaitOne();

			lock (this)
			{
				try
				{
					int numBytes = begin_Read.EndInvoke(result);
					// No more data. The pending user read is signalled with nothing copied, and
					// the loop is not re-armed.
					if (numBytes == 0) 
					{
						hasPriorityData = true;
						if (userWriteRequest != null && userWriteRequest.f != null && !userWriteRequest.f.IsCompleted) userWriteRequest.f.dwb(null);
						return;
					}

					TlsRecord receiveResult;
					// While protocol is null, reads go to handshake.b. Once it returns a non-null
					// RecordState, the handshake object is dropped and later reads go to
					// protocol.a.
					if (protocol == null)
					{
						ReadStepResult loadResult = handshake.b(readBuffer, 0, numBytes);
						protocol = loadResult.RecordState;
						receiveResult = loadResult.Record;

						if (protocol != null) handshake = null;
					}
					else receiveResult = protocol.a(readBuffer, 0, numBytes);
				
					// Trailer bytes are appended to the read buffer and may satisfy the pending
					// user read.
					if (receiveResult.trailer != null) FlushReadBuffer(receiveResult.trailer);
					// A payload is sent back as an internal message. A Closing record without a
					// payload closes the channel at once. A Ready record releases user writes that
					// ProcessWriteQueue was holding back.
					if (receiveResult.payload != null)
					{
						if (receiveResult.contentType == ConnectionState.Closing) suppressErrorOnReceive = true;
						EnqueueWrite(receiveResult.payload, 0, receiveResult.payload.Length, null, AsyncWriteMode.InternalUse);
					}
					else if (receiveResult.contentType == ConnectionState.Closing) CloseWithError(null);
					else if (receiveResult.contentType == ConnectionState.Ready) ProcessWriteQueue();

					if (!disposed && !suppressErrorOnReceive) begin_Read.BeginInvoke(readBuffer, 0, READ_BUFFER_SIZE, new AsyncCallback(this.OnReadCompleted), null);
				}
				catch (Exception exception)
				{
					CloseWithError(exception);
				}
			}
		}

		private static bool is_PlatformExNetwork(ConnectionBase session) => session.GetType() == typeof(RawSocket);

		private bool hasStreamSocket() => is_PlatformExNetwork(asyncTcpClient);

		protected void OnWriteCompleted(IAsyncResult result)
		{
			lock (this)
			{
				try
				{
					if (!disposed)
					{
						int sentLength = begin_Write.EndInvoke(result);
						// A short send re-sends the rest. For example, with c=100 and 60 sent, d
						// becomes 60 and the next send starts at b+60 with a count of 40.
						currentWrite.d += sentLength;

						if (currentWrite.d != currentWrite.c) begin_Write.BeginInvoke(currentWrite.a, currentWrite.b + currentWrite.d, currentWrite.c - currentWrite.d, new AsyncCallback(this.OnWriteCompleted), null);
						else
						{
							sending = false;
							if (currentWrite.f != null)
							{
								completedSendQueue.Add(currentWrite);
								currentWrite.f.dwb(null);
							}

							// In the closing state, the channel closes once the queue is empty or
							// has a user write at its head. Otherwise the next request is sent.
							if (suppressErrorOnReceive && (sendQueue.Count == 0 || ((ai)sendQueue[0]).g == AsyncWriteMode.UserCall)) CloseWithError(null);
							else ProcessWriteQueue();
						}
					}
					// Wakes a polling read so it retries soon after a write. This also runs when
					// the channel is disposed.
					if (!hasStreamSocket()) waitEvent.Set();
				}
				catch (Exception exception)
				{
					CloseWithError(exception);
				}
			}
		}

		/// <summary>
		/// A stored error is thrown first, and that clears it. Disposed or closing channels are
		/// then rejected. User data is encrypted only when ProcessWriteQueue sends it.
		/// </summary>
		public AsyncWriteResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			lock (this)
			{
				ThrowPendingError();
				if (disposed) throw new System.ObjectDisposedException(GetType().FullName);
				if (suppressErrorOnReceive) throw new NotConnectedException();
				return EnqueueWrite(buffer, offset, count, new AsyncWriteResult(callback, state, this), AsyncWriteMode.UserCall);
			}
		}

		/// <summary>
		/// An internal message is inserted after the last leading internal entry, so internal
		/// messages keep their own order but go before every user write. For example, [I1, U1, U2]
		/// plus I2 gives [I1, I2, U1, U2]. The request in flight is not in the queue and is never
		/// pre-empted. The returned value is the result passed in, which is null for internal
		/// messages queued without one.
		/// </summary>
		protected AsyncWriteResult EnqueueWrite(byte[] buffer, int offset, int count, AsyncWriteResult result, AsyncWriteMode mode)
		{
			int position = sendQueue.Count;
			if (mode == AsyncWriteMode.InternalUse)
			{
				position = 0;
				while (position < sendQueue.Count && ((ai)sendQueue[position]).g == AsyncWriteMode.InternalUse) position++;
			}
			ai writeRequest = new ai(buffer, offset, count, result, mode);
			sendQueue.Insert(position, writeRequest);

			ProcessWriteQueue();
			return writeRequest.f;
		}

		/// <summary>
		/// Compares by reference and returns -1 when the result is not found.
		/// </summary>
		protected int IndexOfPending(IAsyncResult result, ArrayList requests)
		{
			for (int i = 0; i < requests.Count; i++)
				if (((ai)requests[i]).f == result) return i;

			return -1;
		}

		/// <summary>
		/// Looks for the request among finished requests, then the one in flight, then the queue,
		/// and returns null if it is unknown. The wait happens outside the lock, bounded by
		/// TimeOut. A request found in flight or queued is added to completedSendQueue when it
		/// finishes, so the Remove below still finds it.
		/// </summary>
		public ai EndWrite(IAsyncResult result)
		{
			ai request;
			lock (this)
			{
				int position = IndexOfPending(result, completedSendQueue);
				if (position < 0)
				{
					if (currentWrite != null && currentWrite.f == result)
					{
						request = currentWrite;
					}
					else
					{
						position = IndexOfPending(result, sendQueue);
						if (position < 0) return null;
						request = (ai)sendQueue[position];
					}
				}
				else request = (ai)completedSendQueue[position];
			}

			if (!request.f.IsCompleted && !request.f.AsyncWaitHandle.WaitOne(TimeOut, false)) throw new TimeoutException();

			lock (this) completedSendQueue.Remove(request);
			return request;
		}

		/// <summary>
		/// Fills the pending user read only while its d is 0. It copies min(available, c) bytes:
		/// with 100 bytes buffered and c=40, 40 are copied and 60 stay buffered for later reads.
		/// </summary>
		protected void FlushReadBuffer(byte[] data)
		{
			if (data != null) readBufferStream.b(data, 0, data.Length);

			if (userWriteRequest != null && userWriteRequest.d == 0)
			{
				if (userWriteRequest.f == null || !userWriteRequest.f.IsCompleted)
				{
					int available = readBufferStream.d();

					if (available > userWriteRequest.c)
					{
						int read = readBufferStream.a(userWriteRequest.a, userWriteRequest.b, userWriteRequest.c);
						userWriteRequest.d = read;
					}
					else
					{												
						int read = readBufferStream.a(userWriteRequest.a, userWriteRequest.b, available);				
						userWriteRequest.d = read;
					}

					if (userWriteRequest.f != null) userWriteRequest.f.dwb(null);
				}
			}
		}

		public int AvailableBytes
		{
			get
			{
				lock (this)
				{
					return readBufferStream.d();
				}
			}
		}

		/// <summary>
		/// Only one user read may be pending, and a second one throws SocketException. After end of
		/// stream with nothing buffered, it also throws. Buffered bytes satisfy the read at once, a
		/// closed connection signals it with nothing copied, and otherwise the read loop fills it
		/// later.
		/// </summary>
		public AsyncWriteResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			lock (this)
			{
				ThrowPendingError();
				if (userWriteRequest != null) throw new System.Net.Sockets.SocketException();
				if (AvailableBytes == 0 && hasPriorityData) throw new System.Net.Sockets.SocketException();

				AsyncWriteResult ar = new AsyncWriteResult(callback, state, this);
				userWriteRequest = new ai(buffer, offset, count, ar, AsyncWriteMode.UserCall);

				if (readBufferStream.d() > 0) FlushReadBuffer(null);
				else if (!asyncTcpClient.IsOpen && userWriteRequest.f != null) userWriteRequest.f.dwb(null);

				return ar;
			}
		}

		/// <summary>
		/// Accepts only the current user read. The wait uses Devart.Security.v.a when
		/// ConnectionStringHelper.a() is false. Clearing userWriteRequest afterwards is what allows
		/// the next BeginRead.
		/// </summary>
		public ai EndRead(IAsyncResult result)
		{
			ai ar;
			lock (this)
			{
				if (result != userWriteRequest.f) return null;
				ar = userWriteRequest;
			}

			if (!ar.f.IsCompleted)
			{
				if (!ConnectionStringHelper.a())
				{
					if (!Devart.Security.v.a(ar.f.AsyncWaitHandle, TimeOut)) throw new TimeoutException();
				}
				else if (!ar.f.AsyncWaitHandle.WaitOne(TimeOut, false)) throw new TimeoutException();
			}

			lock (this) userWriteRequest = null;
			return ar;
		}
		
		/// <summary>
		/// Copies both ranges into a new array, the first range followed by the second.
		/// </summary>
		protected byte[] ConcatBuffers(byte[] bytes1, int offset1, int count1, byte[] bytes2, int offset2, int count2)
		{
			byte[] all = new byte[count1 + count2];
			Array.Copy(bytes1, offset1, all, 0, count1);
			Array.Copy(bytes2, offset2, all, count1, count2);
			return all;
		}

		/// <summary>
		/// Removes the first size bytes, capped at the array length, and replaces the array with
		/// the rest. For example, with 10 bytes and size 4, 4 bytes are returned and bytes becomes
		/// a 6-byte array.
		/// </summary>
		protected byte[] DequeueBytes(ref byte[] bytes, int size)
		{
			if (bytes.Length < size) size = bytes.Length;

			byte[] res = new byte[size];
			Array.Copy(bytes, 0, res, 0, size);

			byte[] left = new byte[bytes.Length - size];
			if (left.Length != 0) Array.Copy(bytes, size, left, 0, left.Length);
			bytes = left;
			return res;
		}

		protected void ProcessWriteQueue()
		{
			if (sending) return;
			if (sendQueue.Count == 0) return;
			// A user write at the head waits while there is no protocol yet or protocol.b() is
			// true. Internal entries are never held back.
			if ((protocol == null && ((ai)sendQueue[0]).g == AsyncWriteMode.UserCall) || (protocol != null && protocol.b() && ((ai)sendQueue[0]).g == AsyncWriteMode.UserCall)) return;

			currentWrite = (ai)sendQueue[0];
			sendQueue.RemoveAt(0);
			sending = true;

			try
			{
				if (currentWrite.g == AsyncWriteMode.UserCall)
				{
					// The request's buffer, offset and count are replaced with the encoded bytes,
					// so the partial-send bookkeeping in OnWriteCompleted works on what actually
					// goes on the wire.
					currentWrite.a = protocol.c(currentWrite.a, currentWrite.b, currentWrite.c, GSslMessageType.ApplicationData);
					currentWrite.b = 0;
					currentWrite.c = currentWrite.a.Length;
				}

				begin_Write.BeginInvoke(currentWrite.a, currentWrite.b, currentWrite.c, new AsyncCallback(this.OnWriteCompleted), null);
			}
			catch(Exception exception)
			{
				CloseWithError(exception);
			}
		}
		
		public void Dispose()
		{
			lock (this) 
			{
				CloseWithError(null);
			}
		}

		/// <summary>
		/// Keeps the first non-null error, and the shutdown steps below run only once. Errors from
		/// Close are ignored.
		/// </summary>
		protected void CloseWithError(System.Exception error)
		{
			SetPendingError(error);

			if (!disposed)
			{
				disposed = true;
				try
				{
					asyncTcpClient.Close();
				}
				catch {}

				if(currentWrite != null && currentWrite.f != null)
				{
					completedSendQueue.Add(currentWrite);
					currentWrite.f.dwb(error);
				}
				System.Exception exception = error;
				// Queued requests fail with the given error. When that error is null, they get
				// this SslException instead, although the request in flight, the pending read and
				// the shutdown are still signalled with null. Internal entries without a result
				// object are simply dropped.
				if (exception == null) exception = new SslException(AlertDescription.UnexpectedMessage, "The bytes could not be sent because the connection has been closed.");

				for (int i = 0; i < sendQueue.Count; i++)
				{
					currentWrite = (ai)sendQueue[i];
					if (currentWrite.f == null) continue;
					completedSendQueue.Add(currentWrite);
					currentWrite.f.dwb(exception);
				}

				sendQueue.Clear();

				if (userWriteRequest != null && userWriteRequest.f != null) userWriteRequest.f.dwb(error);
				if (asyncResultShutdown != null) asyncResultShutdown.dwb(error);
				if (protocol != null) protocol.Dispose();

				if (!hasStreamSocket()) waitEvent.Set();
			}
		}

		/// <summary>
		/// Checks again under the lock, so the first error stored wins.
		/// </summary>
		private void SetPendingError(System.Exception ex)
		{
			if (ex != null && error == null)
			{
				lock (syncRoot)
				{
					if (error == null) error = ex;
				}
			}
		}

		public void ClearError()
		{
			if (error != null)
			{
				lock (syncRoot)
				{
					error = null;
				}
			}
		}

		/// <summary>
		/// Clears the error only if it has not been replaced meanwhile, so each stored error is
		/// thrown once.
		/// </summary>
		public void ThrowPendingError()
		{
			System.Exception ex = error;
			if (ex != null)
			{
				lock (syncRoot)
				{
					if (error == ex) error = null;
				}
				throw ex;
			}
		}

		private delegate int ReadDelegate(byte[] data, int offset, int size);
		private delegate int WriteDelegate(byte[] data, int offset, int size);

		/// <summary>
		/// Ignores results that are not found among finished requests. Otherwise it closes the
		/// connection and signals the caller's shutdown result.
		/// </summary>
		private void OnShutdownWritten(IAsyncResult result)
		{
			lock (this)
			{
				int position = IndexOfPending(result, completedSendQueue);
				if (position < 0) return;

				completedSendQueue.RemoveAt(position);

				try
				{
					if (!disposed) asyncTcpClient.Close();
				}
				catch {}

				if (asyncResultShutdown != null)
				{
					AsyncWriteResult ar = asyncResultShutdown;
					asyncResultShutdown = null;
					ar.dwb(null);
				}
			}
		}
	
		/// <summary>
		/// protocol must already exist. The caller gets its own result object, and the shutdown
		/// message carries a separate one tied to OnShutdownWritten. On a disposed channel, the
		/// caller's result is signalled at once.
		/// </summary>
		public AsyncWriteResult BeginShutdown(AsyncCallback callback, object state)
		{
			lock (this)
			{
				AsyncWriteResult ar = new AsyncWriteResult(callback, state, this);

				byte[] messageToSend = protocol.a(EnumSslMessage.Shutdown);

				asyncResultShutdown = ar;

				if (disposed) ar.dwb(null);
				else EnqueueWrite(messageToSend, 0, messageToSend.Length, new AsyncWriteResult(new AsyncCallback(this.OnShutdownWritten), null, this), AsyncWriteMode.InternalUse);

				return ar;
			}
		}

		/// <summary>
		/// Waits without a timeout, and clears the field only if it still holds this result.
		/// </summary>
		public AsyncWriteResult EndShutdown(IAsyncResult result)
		{
			AsyncWriteResult ar;
			lock (this)
			{
				if (asyncResultShutdown == null) return null;
				ar = asyncResultShutdown;
			}

			if (!ar.IsCompleted) ar.AsyncWaitHandle.WaitOne();
			lock (this) if (asyncResultShutdown == ar) asyncResultShutdown = null;
			return ar;
		}

		public void SendCloseNotify()
		{
			lock (this)
			{
				// Queued without a result object, so nothing waits on it. When protocol.a returns
				// null, nothing is sent.
				byte[] closeMessage = protocol.a(EnumSslMessage.CloseNotify);
				if (closeMessage != null) EnqueueWrite(closeMessage, 0, closeMessage.Length, null, AsyncWriteMode.InternalUse);
			}
		}

		public SocketWrapper ProtocolOptions
		{
			get { return sslStreamClass; }
		}

		public CipherSuites CipherInfo
		{
			get
			{
				// Returns None until the handshake has produced a protocol object.
				if (protocol != null) return protocol.d();
				return CipherSuites.None;
			}
		}

		public Certificate SecurityParameters
		{
			get { return protocol.e(); }
		}

		/// <summary>
		/// ConnectRetries is used as the wait in milliseconds. When it is 0 the value is -1, which
		/// makes WaitOne wait indefinitely.
		/// </summary>
		private int TimeOut
		{
			get
			{
				if (connection.ConnectRetries != 0) return connection.ConnectRetries;
				return -1;
			}
		}
	}

	/// <summary>
	/// RecordState stays null until the handshake has finished.
	/// </summary>
	internal struct ReadStepResult
	{
		public q RecordState;
		public TlsRecord Record;
		public ReadStepResult(q sslprot, TlsRecord receivedata)
		{
			RecordState = sslprot;
			Record = receivedata;
		}
	}

	/// <summary>
	/// contentType decides the action in OnReadCompleted. payload holds bytes to send back, and
	/// trailer holds bytes for the user read buffer.
	/// </summary>
	internal struct TlsRecord
	{
		public ConnectionState contentType;
		public byte[] payload;
		public byte[] trailer;
		public TlsRecord(ConnectionState alert, byte[] all, byte[] readc)
		{
			contentType = alert;
			payload = all;
			trailer = readc;
		}
	}
	#endregion
}
