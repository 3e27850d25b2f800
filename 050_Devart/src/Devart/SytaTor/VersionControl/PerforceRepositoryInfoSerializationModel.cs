using System.Xml.Serialization;
using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.VersionControl
{
	/// <summary>Represents a serialization model holding Perforce repository connection data.</summary>
	[System.Serializable]
	public class PerforceRepositoryInfoSerializationModel : RepositoryInfoBaseSerializationModel
	{
		/// <summary>Gets or sets a server URI.</summary>
		/// <returns>The server URI.</returns>
		public string ServerUri { get; set; }

		/// <summary>Gets or sets an information about user authentication.</summary>
		/// <returns>The information about user authentication.</returns>
		public AuthenticationInfoSerializationModel AuthenticationInfo { get; set; }

		/// <summary>Gets or sets a folder.</summary>
		/// <returns>The folder.</returns>
		public string Depot { get; set; }

		/// <summary>Gets or sets a workspace name.</summary>
		/// <returns>The workspace name.</returns>
		public string Workspace { get; set; }

		/// <summary>Gets or sets a mapping.</summary>
		/// <returns>The mapping.</returns>
		public string Mapping { get; set; }

		/// <summary>Gets or sets a local folder on a user’s local computer used to download files from a server (not supported in current version).</summary>
		/// <returns>The path to a local folder.</returns>
		public string FixedLocalFolder { get; set; }

		/// <summary>Gets or sets version control type.</summary>
		/// <returns>The version control type.</returns>
		[XmlIgnore]
		public override VersionControlType VersionControl
		{
			// XmlIgnore because the value is fixed by the class type.
			get
			{
				return VersionControlType.Perforce;
			}
		}

		/// <summary>Initializes a new instance of the <see cref="PerforceRepositoryInfoSerializationModel" /> class.</summary>
		public PerforceRepositoryInfoSerializationModel()
		{
		}

		/// <summary>Initializes a new instance of the <see cref="PerforceRepositoryInfoSerializationModel" /> class with a specified parent interface of <see cref="PerforceRepositoryInfo">Perforce repository connection data</see>.</summary>
		/// <param name="repositoryInfo">Perforce repository connection data.</param>
		public PerforceRepositoryInfoSerializationModel(IRepositoryInfo repositoryInfo) : base(repositoryInfo)
		{
			// Throws InvalidCastException unless given a PerforceRepositoryInfo. FixedLocalFolder
			// is not filled here.
			PerforceRepositoryInfo info = (PerforceRepositoryInfo)repositoryInfo;
			ServerUri = info.ServerUri;
			Depot = info.Depot;
			Workspace = info.Workspace;
			Mapping = info.Mapping;
			AuthenticationInfo = new AuthenticationInfoSerializationModel(info.AuthenticationInfo);
		}

		/// <summary>Clones the model to a specified Perforce repository.</summary>
		/// <param name="repositoryInfo">Perforce repository connection data.</param>
		public override void CopyToRepositoryInfo(IRepositoryInfo repositoryInfo)
		{
			base.CopyToRepositoryInfo(repositoryInfo);
			PerforceRepositoryInfo info = (PerforceRepositoryInfo)repositoryInfo;
			info.ServerUri = ServerUri;
			info.Depot = Depot;
			info.Workspace = Workspace;
			info.Mapping = Mapping;
			// There is no null check, unlike the Git model. A stored model without
			// AuthenticationInfo throws here, after the other fields are already copied.
			AuthenticationInfo.CopyToAuthenticationInfo(info.AuthenticationInfo);
		}
	}
}
