using System.Xml.Serialization;
using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.VersionControl
{
	/// <summary>Represents a serialization model holding Git repository connection data, such as a server URI, a login, a password, and a proxy information.</summary>
	[System.Serializable]
	public class GitRepositoryInfoSerializationModel : RepositoryInfoBaseSerializationModel
	{
		/// <summary>Gets or sets name of remote Git server.</summary>
		/// <returns>The name of remote Git server.</returns>
		public string ServerUri { get; set; }

		/// <summary>Gets or sets the information about SSH configuration to specify a secured connection.</summary>
		/// <returns>The information about SSH configuration that is required to set up a secured connection.</returns>
		public SshInfoSerializationModel SshInfo { get; set; }

		/// <summary>Gets or sets the information about HTTP authentication to specify a connection through the Internet.</summary>
		/// <returns>The information about HTTP authentication that is required to set up an Internet connection.</returns>
		public HttpAuthenticationInfoSerializationModel HttpAuthenticationInfo { get; set; }

		/// <summary>Gets or sets the information about proxy settings required for an Internet connection.</summary>
		/// <returns>The information about proxy settings required for an Internet connection.</returns>
		public ProxyInfoSerializationModel ProxyInfo { get; set; }

		/// <summary>Gets or sets the name of user.</summary>
		/// <returns>The name of user.</returns>
		public string UserName { get; set; }

		/// <summary>Gets or sets the email of user.</summary>
		/// <returns>The email of user.</returns>
		public string Mail { get; set; }

		/// <summary>Gets or sets the name of branch in a remote repository.</summary>
		/// <returns>The name of branch in a remote repository.</returns>
		public string Branch { get; set; }

		/// <summary>Gets or sets the version control type.</summary>
		/// <returns>The version control type.</returns>
		[XmlIgnore]
		public override VersionControlType VersionControl
		{
			// Marked XmlIgnore since the type is fixed by the class, and there is no setter to
			// restore it.
			get
			{
				return VersionControlType.Git;
			}
		}

		/// <summary>Initializes a new instance of the <see cref="Devart.SytaTor.VersionControl.GitRepositoryInfoSerializationModel" /> class.</summary>
		public GitRepositoryInfoSerializationModel()
		{
		}

		/// <summary>Initializes a new instance of the <see cref="Devart.SytaTor.VersionControl.GitRepositoryInfoSerializationModel" /> class with a specified parent interface of <see cref="Devart.SytaTor.VersionControl.GitRepositoryInfo">Git repository connection data</see>.</summary>
		/// <param name="repositoryInfo">Git repository connection data.</param>
		public GitRepositoryInfoSerializationModel(IRepositoryInfo repositoryInfo) : base(repositoryInfo)
		{
			// Throws InvalidCastException unless given a GitRepositoryInfo. The nested models are
			// always created, even from null sub-objects, as their constructors permit.
			GitRepositoryInfo info = (GitRepositoryInfo)repositoryInfo;
			Branch = info.Branch;
			ServerUri = info.ServerUri;
			UserName = info.UserName;
			Mail = info.Mail;
			SshInfo = new SshInfoSerializationModel(info.SshInfo);
			HttpAuthenticationInfo = new HttpAuthenticationInfoSerializationModel(info.HttpInfo);
			ProxyInfo = new ProxyInfoSerializationModel(info.ProxyInfo);
		}

		/// <summary>Clones the model to a specified Git repository.</summary>
		/// <param name="repositoryInfo">Git repository connection data .</param>
		public override void CopyToRepositoryInfo(IRepositoryInfo repositoryInfo)
		{
			base.CopyToRepositoryInfo(repositoryInfo);
			// A link to a remote repository has no local folder (the repository editor clears it): it is read as it was saved.
			GitRepositoryInfo info = (GitRepositoryInfo)repositoryInfo;
			info.Branch = Branch;
			info.ServerUri = ServerUri;
			info.UserName = UserName;
			info.Mail = Mail;
			// Nested models may be missing from older or hand-edited XML. In that case the
			// target's existing settings are kept rather than cleared.
			if (SshInfo != null)
			{
				SshInfo.CopyToSshInfo(info.SshInfo);
			}
			if (HttpAuthenticationInfo != null)
			{
				HttpAuthenticationInfo.CopyToAuthenticationInfo(info.HttpInfo);
			}
			if (ProxyInfo != null)
			{
				ProxyInfo.CopyToProxyInfo(info.ProxyInfo);
			}
		}
	}
}
