/*
 * Holds the settings for a plink SSH tunnel and renders them as a plink command line. ToString
 * passes each value through QuoteArgument so spaces and quotes survive Windows command-line
 * parsing. Equals and GetHashCode cover all ten settings, so instances with identical values are
 * interchangeable as keys.
 */
using System;
using System.Text;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor
{
	public class PlinkArgument : IPlinkArgument
	{
		private string plinkExePath;
		private string user;
		private string port;
		private string localPort;
		private string host;
		private string sshHost;
		private string puttyPort;
		private string password;
		private string ppkPath;
		private int timeoutSec;

		public PlinkArgument()
		{
		
		}
		public PlinkArgument(string plinkExePath, string host, string sshHost, string port, string localPort, string puttyPort, string user, string password, string ppkPath, int timeoutSec)
		{
			PlinkExePath = plinkExePath;
			Host = host;
			SshHost = sshHost;
			Port = port;
			LocalPort = localPort;
			PuttyPort = puttyPort;
			User = user;
			Password = password;
			PpkPath = ppkPath;
			TimeoutSec = timeoutSec;
		}

		[Persistent]
		public string PlinkExePath
		{
			get =>  plinkExePath;
            set => plinkExePath = value;
        }

		[Persistent]
		public string User
		{
			get =>  user;
            set => user = value;
        }

		[Persistent]
		public string Port
		{
			get =>  port;
            set => port = value;
        }

		[Persistent]
		public string LocalPort
		{
			get =>  localPort;
            set => localPort = value;
        }

		[Persistent]
		public string Host
		{
			get =>  host;
            set => host = value;
        }

		[Persistent]
		public string SshHost
		{
			get =>  sshHost;
            set => sshHost = value;
        }

		[Persistent]
		public string PuttyPort
		{
			get =>  puttyPort;
            set => puttyPort = value;
        }

		[Persistent]
		[Encrypted]
		public string Password
		{
			get =>  password;
            set => password = value;
        }

		[Persistent]
		public string PpkPath
		{
			get =>  ppkPath;
            set => ppkPath = value;
        }

		[Persistent]
		public int TimeoutSec
		{
			get =>  timeoutSec;
            set => timeoutSec = value;
        }

        /// <summary>
        /// Hashes the same ten properties that Equals compares, so equal instances get equal
        /// hashes; Password is included, so changing it changes the hash.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new System.HashCode();
            hash.Add(this.Port);
            hash.Add(this.PlinkExePath);
            hash.Add(this.User);
            hash.Add(this.LocalPort);
            hash.Add(this.Host);
            hash.Add(this.SshHost);
            hash.Add(this.PuttyPort);
            hash.Add(this.Password);
            hash.Add(this.PpkPath);
            hash.Add(this.TimeoutSec);
            return hash.ToHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as PlinkArgument;
            if (other == null)
                return false;
            return 
                PlinkExePath == other.PlinkExePath &&
                User == other.User &&
                Port == other.Port &&
                LocalPort == other.LocalPort &&
                Host == other.Host &&
                SshHost == other.SshHost &&
                PuttyPort == other.PuttyPort &&
                Password == other.Password &&
                PpkPath == other.PpkPath &&
                TimeoutSec == other.TimeoutSec
            ;
        }

        public override string ToString()
		{
			// Forwards LocalPort here to Host:Port through the SSH server SshHost on PuttyPort,
			// and -N opens no remote shell; for example, LocalPort 5433, Host db and Port 5432
			// give -L 5433:db:5432.
			var commandArguments = $"-ssh {QuoteArgument($"{User}@{SshHost}")} -P {QuoteArgument(PuttyPort)} -N -L {QuoteArgument($"{LocalPort}:{Host}:{Port}")} -pw {QuoteArgument(Password)}";
			// The key file option is added only when a path is set, but -pw is always present and
			// gets "" when Password is empty.
			if (!string.IsNullOrEmpty(PpkPath))
				commandArguments += $" -i {QuoteArgument(PpkPath)}";
			return commandArguments;
		}

		private static string QuoteArgument(string value)
		{
			// A null or empty value becomes "" so the option still gets its own argument instead
			// of taking the next one.
			if (string.IsNullOrEmpty(value))
				return "\"\"";
			// Values without whitespace or quotes are returned unchanged, backslashes included,
			// because backslashes only need escaping before a quote.
			if (value.IndexOfAny(new[] { ' ', '\t', '\n', '\v', '"' }) < 0)
				return value;
			var sb = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char c in value)
			{
				// Backslashes are counted rather than written, because how many to emit depends on
				// whether a quote follows.
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				if (c == '"')
				{
					// Backslashes before a quote are doubled and one more escapes the quote, so
					// a"b becomes "a\"b".
					sb.Append('\\', backslashes * 2 + 1);
					sb.Append('"');
				}
				else
				{
					sb.Append('\\', backslashes);
					sb.Append(c);
				}
				backslashes = 0;
			}
			// Trailing backslashes are doubled so the closing quote stays unescaped: C:\x y\
			// becomes "C:\x y\\".
			sb.Append('\\', backslashes * 2);
			sb.Append('"');
			return sb.ToString();
		}
	}
}
