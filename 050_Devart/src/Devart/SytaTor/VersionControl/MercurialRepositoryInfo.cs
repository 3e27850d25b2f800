using System.Globalization;

namespace Devart.SytaTor.VersionControl
{
	/// <summary>Represents a structure holding Mercurial repository connection data.</summary>
	public class MercurialRepositoryInfo : RepositoryInfoBase
	{
		/// <summary>
		/// Mercurial stores only a server URI on top of the base settings.
		/// </summary>
		private string serverUri;

		/// <summary>Initializes a new instance of the <see cref="Devart.SytaTor.VersionControl.MercurialRepositoryInfo" /> class.</summary>
		public MercurialRepositoryInfo()
		{
		}

		/// <summary>Gets the type of version control for a repository.</summary>
		/// <returns>The constant that represents the type of version control.</returns>
		public override VersionControlType VersionControl
		{
			get
			{
				return VersionControlType.Mercurial;
			}
		}

		/// <summary>Gets or sets an Internet URL.</summary>
		/// <returns>The Internet URL.</returns>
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

		/// <summary>Gets a string representation of the <see cref="Devart.SytaTor.VersionControl.MercurialRepositoryInfo">repository connection data.</see></summary>
		/// <returns>A string representation of the repository connection data.</returns>
		public override string ToString()
		{
			// InvariantCulture keeps the text the same in every locale. The value is appended to
			// the base description.
			return base.ToString() + string.Format(CultureInfo.InvariantCulture, " Server URI={0};", ServerUri);
		}
	}
}
