/*
 * Settings for a Git repository: branch, server address, SSH, HTTP and proxy details, and the
 * committer's user name and mail. The constructor creates empty SSH, HTTP and proxy objects, so
 * those three properties start non-null; SSH and HTTP have private setters and keep those
 * instances. All of these properties are marked obsolete, and ToString prints only the type, name
 * and local folder.
 */
using System.Xml.Serialization;

namespace Devart.SytaTor.VersionControl
{
    public class GitRepositoryInfo : RepositoryInfoBase
	{
		private string branch;

		private string serverUri;

		private SshInfo sshInfo;

		private HttpAuthenticationInfo httpInfo;

		private ProxyInfo proxyInfo;

		private string userName;

		private string mail;


		public GitRepositoryInfo()
		{
			this.SshInfo = new SshInfo();
			this.HttpInfo = new HttpAuthenticationInfo();
			this.ProxyInfo = new ProxyInfo();
		}

		public override VersionControlType VersionControl
		{
			get { return VersionControlType.Git; }
		}
		
		[System.Obsolete("To be removed in Version > 2.2")]
		public string Branch
		{
			get
			{
				return this.branch;
			}
			set
			{
				this.branch = value;
			}
		}

		[System.Obsolete("To be removed in Version > 2.2")]
		public string ServerUri
		{
			get
			{
				return this.serverUri;
			}
			set
			{
				this.serverUri = value;
			}
		}

		[System.Obsolete("To be removed in Version > 2.2")]
		public SshInfo SshInfo
		{
			get
			{
				return sshInfo;
			}
			// Private, so callers change SSH details on the object the constructor created rather
			// than replacing it.
			private set
			{
				this.sshInfo = value;
			}
		}
		
		[System.Obsolete("To be removed in Version > 2.2")]
		public HttpAuthenticationInfo HttpInfo
		{
			get
			{
				return httpInfo;
			}
			private set
			{
				this.httpInfo = value;
			}
		}

		[System.Obsolete("To be removed in Version > 2.2")]
		public ProxyInfo ProxyInfo
		{
			get
			{
				return this.proxyInfo;
			}
			set
			{
				this.proxyInfo = value;
			}
		}

		[System.Obsolete("To be removed in Version > 2.2")]
		public string UserName
		{
			get
			{
				return this.userName;
			}
			set
			{
				this.userName = value;
			}
		}

		[System.Obsolete("To be removed in Version > 2.2")]
		public string Mail
		{
			get
			{
				return this.mail;
			}
			set
			{
				this.mail = value;
			}
		}

		public override string ToString()
		{
			// Invariant formatting keeps the text the same under any culture. None of the obsolete
			// settings appear in it.
			return System.FormattableString.Invariant($"Version control system={this.VersionControl}; Name={this.Name}; Local folder={this.LocalFolder};");
		}
	}
}
