/*
 * Sends monitor packets to a server over TCP in big-endian form. TryConnect opens the socket. Send
 * and SendHeartbeat write a 4-byte type code before any body, and the Write methods encode values
 * onto the shared stream. An IOException while sending closes the connection, and IsConnected then
 * stays false until TryConnect succeeds again.
 */
namespace Devart.DbMonitor {

	using System;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;

	using Devart.Common;

	internal class SocketClient : IDisposable, IMonitorSink {
		public const int DefaultTimeout     = 1000;
		public const int DefaultRetryDelay  = 5000;
		public const int DefaultSendTimeout = 1000;

		private string serverAddress;
		private int    serverPort;
		private int    timeOut;
		private int    sendTimeOut;

		private TcpClient      monitorClient = null;
		private NetworkStream  stream        = null;

		private int    lastErrorTick         = 0;
		private bool   connectionFailed      = false;

		public SocketClient() {
			timeOut      = DefaultRetryDelay;
			sendTimeOut  = DefaultSendTimeout;
		}

		public void Dispose() {
			if (IsConnected)
				Disconnect();
		}

		public bool TryConnect() {
			// After a failed attempt, calls return false without touching the network until
			// RetryDelay ms have passed; a failure at tick 10000 with the default 5000 blocks
			// retries until tick 15000.
			if (connectionFailed && (Environment.TickCount < (lastErrorTick + timeOut)))
        		return false;

            if (String.IsNullOrEmpty(Host))
				Host = "localhost";

			if (Port == 0)
				Port = DefaultTimeout;

			try {
				IPAddress ipaddr;

				// The parsed address only picks the socket's address family; a host name gets the
				// default client.
				if (IPAddress.TryParse(serverAddress, out ipaddr) == true)
					monitorClient   = new TcpClient(ipaddr.AddressFamily);
				else
					monitorClient   = new TcpClient();

				monitorClient.NoDelay     = true;
				monitorClient.SendTimeout = SendTimeout;

				if (ConnectionHelper.IsIP(Host)) {
					IPAddress serverip = IPAddress.Parse(Host);
					monitorClient.Connect(serverip, serverPort);
				}
				else {
					monitorClient.Connect(serverAddress, serverPort);
				}

				stream           = monitorClient.GetStream();
				connectionFailed = false;

				return true;
			} catch (SocketException) {
				// Clears any partly opened socket so IsConnected stays false.
				Disconnect();
				connectionFailed = true;
				lastErrorTick    = Environment.TickCount;
				return false;
			}
		}

		public void Disconnect() {
			if (stream != null) {
				stream.Close();
				stream        = null;
			}

			if (monitorClient != null) {
				monitorClient.Close();
				monitorClient = null;
			}
		}

		public bool IsConnected {
			get {
				// Connection state is tracked only by the stream, which Disconnect sets to null.
				return this.stream != null;
			}
		}

		public bool SendHeartbeat() {
			if (!IsConnected)
				return false;

			try {
				WriteInt(6);
			} catch (IOException) {
				Disconnect();
			}

			// Reports false when the heartbeat write failed and the connection was dropped.
			return IsConnected;
		}

		public void Send(Message2 packet) {
			try {
				WriteInt((int)packet.PacketType);
				// The packet writes its own body back through this sink's Write methods.
				packet.Send(this);
			} catch (IOException) {
				Disconnect();
			}
		}

		public void WriteByte(Byte msg) {
			stream.WriteByte(msg);
		} 

		public void WriteInt(int msg) {
			// GetBytes yields host order; the swap turns little-endian bytes into big-endian
			// network order.
			byte[] data = BitConverter.GetBytes(msg);

			if (BitConverter.IsLittleEndian)
				SwapBytes(data);

			stream.Write(data, 0, 4);
		}
		
		public void WriteString(string msg) {
			byte[] data = new byte[0];

			if (msg != null)
				data = Encoding.UTF8.GetBytes(msg);

			// The prefix counts UTF-8 bytes, not characters; null and empty strings both send only
			// a zero length.
			if ((data != null) && (data.Length > 0)) {
				WriteInt(data.Length);
				stream.Write(data, 0, data.Length);
			}
			else
				WriteInt(0);
		}

		private static void SwapBytes(byte[] data) {
			// Reverses the array in place; for four bytes it swaps 0 with 3 and 1 with 2.
			for (int i = 0; i < (data.Length / 2); i++) {
				byte val                = data[i];
				data[i]                 = data[data.Length - i - 1];
				data[data.Length - i - 1] = val;
			}
		}		

		public string Host {
			get {
				return this.serverAddress;
			}

			set {
				this.serverAddress = value;
			}
		}

		public int Port {
			get {
				return this.serverPort;
			}

			set {
				this.serverPort = value;
			}
		}

		public int RetryDelay {
			get {
				return this.timeOut;
			}

			set {
				this.timeOut = value;
			}
		}

		public int SendTimeout {
			get { 
				return this.sendTimeOut;
			}

			set {
				this.sendTimeOut = value;
			}
		}
	}
}
