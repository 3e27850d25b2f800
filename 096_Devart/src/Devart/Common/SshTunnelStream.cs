/*
 * Carries a socket stream's bytes through an SSH tunnel. The properties collect the SSH server,
 * credentials, key URLs, cipher list and session and proxy settings, and they must be set before
 * the tunnel opens. OpenTunnel packs them into a TunnelSettings, gets a TunnelConnection from
 * TunnelFactory, opens a stream to the target host and port through it, and waits until that
 * stream reports it is connected. ReadTunnel, WriteTunnel and CloseTunnel all work on that one
 * _tunnel stream, which is null before opening and after closing.
 */
using Devart.Security.Ssh;
using System;

namespace Devart.Common
{
	/// <exclude/>
	internal class SshTunnelStream : SocketStreamBase
	{
		#region Internal implementation

		/// <summary>
		/// Only the target host and port come from the caller. The SSH server defaults to localhost
		/// on TunnelConnection.DefaultPort, with password authentication.
		/// </summary>
		public SshTunnelStream(string host, int port)
		{
			_host = host;
			_port = port;

			_sshHost = "localhost";
			_sshPort = TunnelConnection.DefaultPort;
			_authType = SshAuthType.Password;
		}

		public override int ConnectTimeout
		{
			get
			{
				return _connectTimeout;
			}
			set
			{
				// A changed value is applied at once to an open tunnel's receive timeout; with no
				// tunnel it takes effect on the next OpenTunnel.
				if (this._connectTimeout != value)
				{
					this._connectTimeout = value;
					if (_tunnel != null)
						_tunnel.SetReceiveTimeout(value);
				}
			}
		}

		override protected void OpenTunnel()
		{
			// A port of 0 means unset and falls back to the default port.
			_sshPort = _sshPort != 0 ? _sshPort : TunnelConnection.DefaultPort;

			SshCipher[] ssh_algorithms = GetSshAlgorithms(_ciphers);

			Devart.Security.StorageType privateKeyStorageType;
			string privateKeyLocation;
			// ParseKeyUrl calls StartsWith on its argument, so both key URLs must be non-null when
			// the tunnel opens.
			ParseKeyUrl(_privateKeyUrl, out privateKeyStorageType, out privateKeyLocation);

			Devart.Security.StorageType publicKeyStorageType;
			string publicKeyLocation;
			ParseKeyUrl(_publicKeyUrl, out publicKeyStorageType, out publicKeyLocation);

			TunnelSettings descriptor = new TunnelSettings(
				_sessionSettings,
				_proxySettings,
				_sshHost,
				_sshPort,
				_sshUser,
				_sshPassword,
				ssh_algorithms,
				privateKeyLocation,
				_keyPassphrase,
				_authType,
				privateKeyStorageType,
				publicKeyLocation,
				_allowPasswordAuth,
				publicKeyStorageType,
				_retryCount);

			// lastOperation names the stage in progress and is cleared only after the whole open
			// has succeeded.
			lastOperation = "ConnectoToSSHServer";
			TunnelConnection socketFactory = TunnelFactory.Create(descriptor);
			lastOperation = "ConnectoToMySqlServer";
			_tunnel = socketFactory.CreateStream(_host, _port);
			_tunnel.SetReceiveTimeout(_connectTimeout);

			// Polls every 50 ms. With _connectTimeout 1000 the budget starts at 1001 and drops by
			// 50 per pass, which allows 21 sleeps. With 0 the budget is reset to 50 on each pass,
			// so the loop waits with no limit.
			int timeout = _connectTimeout + 1;
			while (!_tunnel.IsConnected() && timeout > 0)
			{
				System.Threading.Thread.Sleep(50);
				if (_connectTimeout == 0)
					timeout = 50;
				else
					timeout -= 50;
			}
			
			if (!_tunnel.IsConnected())
				throw new Exception("Connection timeout expired.");

			// Once connected the password is dropped, so a later OpenTunnel passes a null password
			// unless SshPassword is set again.
			_sshPassword = null;
			lastOperation = string.Empty;
		}

		override protected void CloseTunnel()
		{
			if (_tunnel != null)
				_tunnel.Close();
			_tunnel = null;
		}

		override protected int ReadTunnel(byte[] buffer, int offset, int count)
		{
			// A tunnel that was never opened, or has been closed, reads as end of stream.
			if (_tunnel == null)
				return 0;

			try
			{
				return _tunnel.Receive(buffer, offset, count);
			}
			catch (Exception e)
			{
				// Timeouts are rethrown as TimeoutException wrapping the original error; other
				// errors are rethrown as they are.
				if (IsTimeoutException(e))
					throw new TimeoutException(StringResources.GetString("Timeout_Exception"), e);
				else
					throw e;
			}
		}

		override protected bool IsRecoverable(Exception e)
		{
			return true;
		}

		override protected void WriteTunnel(byte[] buffer, int offset, int count)
		{
			// Up to three sends with a 10 ms pause between them; if all three fail, the last
			// error is rethrown.
			int attempts = 3;
			int sleepPeriod = 10;

			if (_tunnel != null)
				for (int i = 0; i < attempts; i++)
				{
					try
					{
						_tunnel.Send(buffer, offset, count);
					}
					catch
					{
						if (i == attempts - 1)
							throw;
						System.Threading.Thread.Sleep(sleepPeriod);
						continue;
					}
					break;
				}
		}

		/// <summary>
		/// When DbUtils.IsEmpty reports the string empty, every SshCipher value is offered in enum
		/// order.
		/// </summary>
		private SshCipher[] GetSshAlgorithms(string algorithmsString)
		{
			if (DbUtils.IsEmpty(algorithmsString))
				return (SshCipher[])Enum.GetValues(typeof(SshCipher));

			// Entries are ':'-separated and applied in order; "ALL" adds every cipher, "-X"
			// removes one, and "X" or "+X" adds one once. "ALL" may add duplicates. An empty entry
			// is reported as an unsupported algorithm.
			string[] algorithm_names = algorithmsString.Split(new char[] { ':' });
			// For example, "ALL:-Blowfish" yields every cipher except Blowfish128, and "AES:+3DES"
			// yields AES256 and then TripleDES168.
			System.Collections.ArrayList algorithms = new System.Collections.ArrayList();

			// Processing algorithm names
			for (int i = 0; i < algorithm_names.Length; i++)
			{
				if (algorithm_names[i] == "ALL")
					algorithms.AddRange(Enum.GetValues(typeof(SshCipher)));
				else
					if (algorithm_names[i].StartsWith("-"))
						algorithms.Remove(GetSshCipherAlgorithm(algorithm_names[i]));
					else
						if (!algorithms.Contains(GetSshCipherAlgorithm(algorithm_names[i])))
							algorithms.Add(GetSshCipherAlgorithm(algorithm_names[i]));
			}

			return (SshCipher[])algorithms.ToArray(typeof(SshCipher));
		}

		private SshCipher GetSshCipherAlgorithm(string value)
		{
			// One leading '+' or '-' is stripped. Lookup is case-sensitive, and aliases share a
			// cipher: "AES" and "AES(256)" both give AES256. Any other name throws SshException.
			if (value.StartsWith("+") || value.StartsWith("-"))
				value = value.Substring(1, value.Length - 1);

			switch (value)
			{
				case "3DES":
				case "3DES(168)":
					return SshCipher.TripleDES168;

				case "Blowfish":
					return SshCipher.Blowfish128;

				case "AES(128)":
					return SshCipher.AES128;
				case "AES(128)-CTR":
					return SshCipher.AES128_CTR;
				case "AES(192)":
					return SshCipher.AES192;
				case "AES(192)-CTR":
					return SshCipher.AES192_CTR;
				case "AES":
				case "AES(256)":
					return SshCipher.AES256;
				case "AES-CTR":
				case "AES(256)-CTR":
					return SshCipher.AES256_CTR;

				default:
					throw new SshException(string.Format("'{0}' algorithm are not supported.", value));
			}
		}

		private void ParseKeyUrl(string keyUrl, out Devart.Security.StorageType storageType, out string keyLocation)
		{
			if (keyUrl.StartsWith("file://"))
			{
				storageType = Devart.Security.StorageType.File;
				keyLocation = keyUrl.Substring(7, keyUrl.Length - 7);
			}
			else if (keyUrl.StartsWith("resource://"))
			{
				storageType = Devart.Security.StorageType.Resource;
				keyLocation = keyUrl.Substring(11, keyUrl.Length - 11);
			}
			else if (keyUrl.StartsWith("storage://"))
			{
				storageType = Devart.Security.StorageType.WinStorage;
				keyLocation = keyUrl.Substring(10, keyUrl.Length - 10);
			}
			else if (keyUrl.StartsWith("binary://"))
			{
				storageType = Devart.Security.StorageType.Binary;
				keyLocation = keyUrl.Substring(9, keyUrl.Length - 9);
				// Inline key text has its CRLF line ends changed to LF.
				keyLocation = keyLocation.Replace("\r\n", "\n");
			}
			else if (keyUrl.StartsWith("memory://"))
			{
				storageType = Devart.Security.StorageType.Memory;
				keyLocation = keyUrl.Substring(9, keyUrl.Length - 9);
			}
			else
			{
				if (keyUrl.IndexOf("://") > -1)
					throw new Exception("Unknown format of key URL string.");

				storageType = Devart.Security.StorageType.File;
				keyLocation = keyUrl;
			}
		}
		#endregion

		#region Properties

		public string SshHost
		{
			get { return _sshHost; }
			set { _sshHost = value; }
		}

		public int SshPort
		{
			get { return _sshPort; }
			set { _sshPort = value; }
		}

		public string SshUser
		{
			get { return _sshUser; }
			set { _sshUser = value; }
		}

		public string SshPassword
		{
			set { _sshPassword = value; }
		}

		public string Ciphers
		{
			set { _ciphers = value; }
		}

		public string PrivateKeyUrl
		{
			get { return _privateKeyUrl; }
			set { _privateKeyUrl = value; }
		}

		public string KeyPassphrase
		{
			set { _keyPassphrase = value; }
		}

		public SshAuthType AuthType
		{
			get { return _authType; }
			set { _authType = value; }
		}

		public SshSessionSettings SessionSettings
		{
			get { return this._sessionSettings; }
			set { this._sessionSettings = value; }
		}

		public SshProxySettings ProxySettings
		{
			get { return this._proxySettings; }
			set { this._proxySettings = value; }
		}

		public string PublicKeyUrl
		{
			get { return _publicKeyUrl; }
			set { _publicKeyUrl = value; }
		}

		public bool AllowPasswordAuth
		{
			get { return _allowPasswordAuth; }
			set { _allowPasswordAuth = value; }
		}

		/// <summary>
		/// Passed on to TunnelSettings when the tunnel opens.
		/// </summary>
		public int RetryCount
		{
			get { return this._retryCount; }
			set { this._retryCount = value; }
		}

		#endregion
	}
}
