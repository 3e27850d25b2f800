using System;
using System.Xml.Serialization;
using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.VersionControl
{
	/// <summary>Represents a serialization model holding Mercurial repository connection data.</summary>
	[System.Serializable]
	public class MercurialRepositoryInfoSerializationModel : RepositoryInfoBaseSerializationModel
	{
		/// <summary>Gets or sets a server URI.</summary>
		/// <returns>The server URI.</returns>
		public string ServerUri { get; set; }

		/// <summary>Gets or sets version control type.</summary>
		/// <returns>The version control type.</returns>
		[XmlIgnore]
		public override VersionControlType VersionControl
		{
			get
			{
				return VersionControlType.Mercurial;
			}
		}

		/// <summary>Initializes a new instance of the <see cref="Devart.SytaTor.VersionControl.MercurialRepositoryInfoSerializationModel" /> class.</summary>
		public MercurialRepositoryInfoSerializationModel()
		{
		}

		/// <summary>Initializes a new instance of the <see cref="Devart.SytaTor.VersionControl.MercurialRepositoryInfoSerializationModel" /> class with a specified parent interface of <see cref="Devart.SytaTor.VersionControl.MercurialRepositoryInfo">Mercurial repository connection data</see>.</summary>
		/// <param name="repositoryInfo">Mercurial repository connection data.</param>
		public MercurialRepositoryInfoSerializationModel(IRepositoryInfo repositoryInfo) : base(repositoryInfo)
		{
			// Throws InvalidCastException unless given a MercurialRepositoryInfo. Only ServerUri
			// is added beyond the base fields.
			MercurialRepositoryInfo info = (MercurialRepositoryInfo)repositoryInfo;
			ServerUri = info.ServerUri;
		}

		/// <summary>Clones the model to a specified Mercurial repository.</summary>
		/// <param name="repositoryInfo">Mercurial repository connection data.</param>
		public override void CopyToRepositoryInfo(IRepositoryInfo repositoryInfo)
		{
			// The base fields are copied first, so the cast failure for a wrong type comes after
			// they are already set.
			base.CopyToRepositoryInfo(repositoryInfo);
			((MercurialRepositoryInfo)repositoryInfo).ServerUri = ServerUri;
		}
	}
}
