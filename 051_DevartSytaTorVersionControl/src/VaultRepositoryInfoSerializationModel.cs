/*
 * Holds a VaultRepositoryInfo's server address, repository name and credentials in serializable
 * form. The constructor flattens the live object into these properties, and CopyToRepositoryInfo
 * writes them back into an existing one.
 */
using System;
using System.Xml.Serialization;

namespace Devart.SytaTor.VersionControl
{
	[Serializable]
	public class VaultRepositoryInfoSerializationModel : RepositoryInfoBaseSerializationModel
	{
		public VaultRepositoryInfoSerializationModel()
		{
		}

		public VaultRepositoryInfoSerializationModel(IRepositoryInfo repositoryInfo)
			: base(repositoryInfo)
		{
			// The cast throws for any info object that is not a VaultRepositoryInfo; a null
			// ServerUri is stored as an empty string.
			var info = (VaultRepositoryInfo)repositoryInfo;
			this.ServerUri = Convert.ToString(info.ServerUri);
			this.Repository = info.Repository;
			this.AuthenticationInfo = new AuthenticationInfoSerializationModel(info.AuthenticationInfo);
		}

		public string ServerUri { get; set; }

		public AuthenticationInfoSerializationModel AuthenticationInfo { get; set; }

		public string Repository { get; set; }

		/// <summary>
		/// Kept out of the XML because the class itself fixes the type.
		/// </summary>
		[XmlIgnore]
		public override VersionControlType VersionControl
		{
			get { return VersionControlType.Vault; }
		}

		public override void CopyToRepositoryInfo(IRepositoryInfo repositoryInfo)
		{
			base.CopyToRepositoryInfo(repositoryInfo);
			var info = (VaultRepositoryInfo)repositoryInfo;
			// An empty or missing string restores a null Uri, while malformed text makes new Uri
			// throw.
			info.ServerUri = string.IsNullOrEmpty(this.ServerUri) ? null : new Uri(this.ServerUri);
			info.Repository = this.Repository;
			// Credentials are copied into the target's existing AuthenticationInfo object rather
			// than replacing it.
			this.AuthenticationInfo.CopyToAuthenticationInfo(info.AuthenticationInfo);
		}
	}
}
