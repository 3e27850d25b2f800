/*
 * Converts repository settings between live IRepositoryInfo objects and XML-serializable models,
 * with one model per version control type and the name and folder fields shared through an
 * abstract base. Writing goes through VersionControlFactory.CreateSerializationModel, which picks
 * the model whose constructor copies fields out of the live object. Reading goes back through the
 * factory's CreateRepositoryInfo and the model's CopyToRepositoryInfo, where each override calls
 * the base first and then casts the target to its own class. Passwords and passphrases are kept as
 * bytes from StoredOption.Format and read back with StoredOption.Parse, and only when the matching
 * save flag is set. RepositoryInfoSerializer wraps one model under a VCSettings root, using a
 * single cached XmlSerializer that is told every model type in AvailableModels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel.Design;
using Devart.ComponentModel;
using Devart.Shell;
using Devart.Shell.Core;

namespace Devart.SytaTor.VersionControl {
	/// <summary>
	/// Base of the repository models. XmlSerializer uses the parameterless constructor, while the
	/// other constructor copies the shared fields out of a live object.
	/// </summary>
	[Serializable]
	public abstract class RepositoryInfoBaseSerializationModel : IRepositoryInfo {
		public RepositoryInfoBaseSerializationModel() {
		}
		public RepositoryInfoBaseSerializationModel(IRepositoryInfo repositoryInfo) {
			// Name and the two folders are read through RepositoryInfoBase, so an IRepositoryInfo
			// of any other class throws InvalidCastException here.
			RepositoryInfoBase repository = (RepositoryInfoBase)repositoryInfo;
			Name = repository.Name;
			RemoteFolder = repository.RemoteFolder;
			LocalFolder = repository.LocalFolder;
		}
		/// <summary>
		/// Kept out of the XML. Each derived model returns a fixed value, and that value is how
		/// Deserialize and ToRepositoryInfo decide which live object to create.
		/// </summary>
		[XmlIgnore]
		public abstract VersionControlType VersionControl { get; }
		public string Name { get; set; }
		public string RemoteFolder { get; set; }
		public string LocalFolder { get; set; }
		/// <summary>
		/// Creates an empty live object of this model's type through the factory, then fills it
		/// through the virtual copy, so fields added by derived models are included too.
		/// </summary>
		public IRepositoryInfo ToRepositoryInfo() {
			IRepositoryInfo info = VersionControlFactory.CreateRepositoryInfo(VersionControl);
			CopyToRepositoryInfo(info);
			return info;
		}
		/// <summary>
		/// The target must already be of the class matching VersionControl. Overrides run this
		/// first and then set their own fields.
		/// </summary>
		public virtual void CopyToRepositoryInfo(IRepositoryInfo repositoryInfo) {
			RepositoryInfoBase repository = (RepositoryInfoBase)repositoryInfo;
			repository.Name = Name;
			repository.RemoteFolder = RemoteFolder;
			repository.LocalFolder = LocalFolder;
		}
	}
	/// <summary>
	/// Holds a user name, an optional save flag and a formatted password. The copying constructor
	/// never stores a password when saving is off.
	/// </summary>
	[Serializable]
	public class AuthenticationInfoSerializationModel {
		/// <summary>
		/// Formatter passed to StoredOption.Parse when stored passwords are read back. It is
		/// protected so derived models share it.
		/// </summary>
		protected static readonly LegacyFormatter LegacyFormatter = new LegacyFormatter(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 },
				new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 });

		public AuthenticationInfoSerializationModel() {
		}
		public AuthenticationInfoSerializationModel(AuthenticationInfo authenticationInfo)
			: this() {
			User = authenticationInfo.User;
			SavePassword = authenticationInfo.SavePassword;
			// A password is formatted only when saving is allowed and a password exists; in every
			// other case this property stays null.
			Password = (!authenticationInfo.SavePassword || authenticationInfo.Password == null) ? null : (byte[])StoredOption.Format(authenticationInfo.Password);
		}

		public string User { get; set; }
		public byte[] Password { get; set; }
		/// <summary>
		/// The SavePasswordSpecified property below follows the XmlSerializer "Specified"
		/// convention. SavePassword is written only when it has a value, and a document without it
		/// leaves SavePassword null.
		/// </summary>
		public bool? SavePassword { get; set; }
		public bool SavePasswordSpecified {
			get { return SavePassword.HasValue; }
		}
		/// <summary>
		/// When the document had no save flag, the target keeps its current SavePassword, and the
		/// target's resulting flag decides whether the password is restored. Example: flag absent,
		/// target.SavePassword true, bytes present gives the parsed password; the same case with
		/// target false clears the password to null.
		/// </summary>
		public virtual void CopyToAuthenticationInfo(AuthenticationInfo target) {
			target.User = User;
			if (SavePassword.HasValue) {
				target.SavePassword = SavePassword.Value;
			}
			target.Password = (!target.SavePassword || Password == null) ? null : (string)StoredOption.Parse(Password, null, LegacyFormatter);
		}
	}

	/// <summary>
	/// Proxy address, port and nested authentication. CopyToProxyInfo expects
	/// AuthenticationInfoSerializationModel to be set, and the copying constructor always sets it.
	/// </summary>
	[Serializable]
	public class ProxyInfoSerializationModel {
		public ProxyInfoSerializationModel() {
		}
		public ProxyInfoSerializationModel(ProxyInfo proxyInfo) {
			AuthenticationInfoSerializationModel = new AuthenticationInfoSerializationModel(proxyInfo.AuthenticationInfo);
			Url = proxyInfo.Address;
			Port = proxyInfo.Port;
		}
		public AuthenticationInfoSerializationModel AuthenticationInfoSerializationModel { get; set; }
		public string Url { get; set; }
		public int Port { get; set; }
		public void CopyToProxyInfo(ProxyInfo proxyInfo) {
			proxyInfo.Address = Url;
			proxyInfo.Port = Port;
			AuthenticationInfoSerializationModel.CopyToAuthenticationInfo(proxyInfo.AuthenticationInfo);
		}
	}

	/// <summary>
	/// Adds the client certificate text. The target passed to CopyToAuthenticationInfo must be an
	/// HttpAuthenticationInfo, and the base copy runs first so user and password are restored
	/// before the certificate.
	/// </summary>
	[Serializable]
	public class HttpAuthenticationInfoSerializationModel : AuthenticationInfoSerializationModel {
		public HttpAuthenticationInfoSerializationModel() {
		}
		public HttpAuthenticationInfoSerializationModel(HttpAuthenticationInfo info) : base(info) {
			ClientCertificate = info.ClientCertificate;
		}
		public string ClientCertificate { get; set; }
		public override void CopyToAuthenticationInfo(AuthenticationInfo target) {
			base.CopyToAuthenticationInfo(target);
			((HttpAuthenticationInfo)target).ClientCertificate = ClientCertificate;
		}
	}

	/// <summary>
	/// Both save flags here are plain bools, so a document missing one reads it as false and the
	/// matching secret is dropped on copy.
	/// </summary>
	[Serializable]
	public class SshInfoSerializationModel {

		private static readonly LegacyFormatter LegacyFormatter = new LegacyFormatter(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 },
			new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 });
		
		public SshInfoSerializationModel() {
		}

		public SshInfoSerializationModel(SshInfo sshInfo) {
			KeyFile = sshInfo.KeyFile;
			SavePassphrase = sshInfo.SavePassphrase;
			// The check reads this model's SavePassphrase, which was assigned on the line above,
			// so the flag has to be copied before the passphrase.
			Passphrase = (!SavePassphrase || sshInfo.Passphrase == null) ? null : (byte[])StoredOption.Format(sshInfo.Passphrase);
			Login = sshInfo.Login;
			SavePassword = sshInfo.SavePassword;
			Password = (!SavePassword || sshInfo.Password == null) ? null : (byte[])StoredOption.Format(sshInfo.Password);
		}
		public string KeyFile { get; set; }
		public byte[] Passphrase { get; set; }
		public bool SavePassphrase { get; set; }
		public string Login { get; set; }
		public byte[] Password { get; set; }
		public bool SavePassword { get; set; }
		public void CopyToSshInfo(SshInfo target) {
			target.KeyFile = KeyFile;
			// Each secret is decided by this model's own flag, not by the target's as in
			// AuthenticationInfoSerializationModel. Example: SavePassword false with Password
			// bytes present still sets target.Password to null.
			target.Passphrase = (!SavePassphrase || Passphrase == null) ? null : (string)StoredOption.Parse(Passphrase, null, LegacyFormatter);
			target.SavePassphrase = SavePassphrase;
			target.Login = Login;
			target.SavePassword = SavePassword;
			target.Password = (!SavePassword || Password == null) ? null : (string)StoredOption.Parse(Password, null, LegacyFormatter);
		}
	}

	/// <summary>
	/// Acts both as the XML root holding one model under a RepositoryInfo element and as the
	/// IRepositoryInfoSerializer service returned by Instance.
	/// </summary>
	[Serializable]
	[XmlRoot("VCSettings")]
	public class RepositoryInfoSerializer : IRepositoryInfoSerializer {
		/// <summary>
		/// Lists the concrete types XmlSerializer may meet under the abstract SerializationModel
		/// property, and the type is recorded in the XML with xsi:type. A model missing from this
		/// list makes serialization throw InvalidOperationException.
		/// </summary>
		public static Type[] AvailableModels = new Type[] { typeof(TfsRepositoryInfoSerializationModel), 
			typeof(SvnRepositoryInfoSerializationModel), 
			typeof(PerforceRepositoryInfoSerializationModel), 
			typeof(WorkingFolderRepositoryInfoSerializationModel), 
			typeof(VaultRepositoryInfoSerializationModel),
			typeof(GitRepositoryInfoSerializationModel),
			typeof(MercurialRepositoryInfoSerializationModel),
			typeof(CommandLineRepositoryInfoSerializationModel)};

		/// <summary>
		/// An XmlSerializer built with extra types is expensive to create and is not cached by the
		/// framework, so one instance is reused. Lazy makes its first creation thread-safe.
		/// </summary>
		private static readonly Lazy<XmlSerializer> CachedXmlSerializer =
			new Lazy<XmlSerializer>(() => new XmlSerializer(typeof(RepositoryInfoSerializer), AvailableModels));

		public RepositoryInfoSerializer() {
		}
		public RepositoryInfoSerializer(IRepositoryInfo repositoryInfo) {
			SerializationModel = VersionControlFactory.CreateSerializationModel(repositoryInfo);
		}
		/// <summary>
		/// Casts the registered IRepositoryInfoSerializer, so that registration must be this class.
		/// </summary>
		internal static RepositoryInfoSerializer Instance {
			get { return (RepositoryInfoSerializer)ServiceManager.Container.Resolve<IRepositoryInfoSerializer>(); }
		}
		[XmlElement("RepositoryInfo")]
		public RepositoryInfoBaseSerializationModel SerializationModel { get; set; }

		/// <summary>
		/// Writes a fresh root object rather than this instance, so this object's own
		/// SerializationModel is left untouched.
		/// </summary>
		public void Serialize(XmlWriter writer, IRepositoryInfo repositoryInfo) {
			Argument.VerifyNotNull(repositoryInfo, "repositoryInfo");
			Argument.VerifyNotNull(writer, "writer");
			RepositoryInfoSerializer serializer = new RepositoryInfoSerializer();
			serializer.SerializationModel = VersionControlFactory.CreateSerializationModel(repositoryInfo);
			XmlSerializer xmlSerializer = CachedXmlSerializer.Value;
			xmlSerializer.Serialize(writer, serializer);
		}

		/// <summary>
		/// Reads the root, takes its model and builds a live object of the type the model reports.
		/// A root without a RepositoryInfo element leaves the model null, and the call after that
		/// throws NullReferenceException.
		/// </summary>
		public IRepositoryInfo Deserialize(XmlReader reader) {
			Argument.VerifyNotNull(reader, "reader");
			XmlSerializer xmlSerializer = CachedXmlSerializer.Value;
			RepositoryInfoBaseSerializationModel serializationModel = ((RepositoryInfoSerializer)xmlSerializer.Deserialize(reader)).SerializationModel;
			IRepositoryInfo info = VersionControlFactory.CreateRepositoryInfo(serializationModel.VersionControl);
			serializationModel.CopyToRepositoryInfo(info);
			return info;
		}
	}

	/// <summary>
	/// Holds a list of repository models under a VersionControl root, each in a Repository element.
	/// The constructor starts an empty list, so a document with no items yields zero repositories
	/// rather than null.
	/// </summary>
	[Serializable]
	[XmlRoot("VersionControl")]
	public class RepositoriesSerializationModel {
		public RepositoriesSerializationModel() {
			Repositories = new List<RepositoryInfoBaseSerializationModel>();
		}
		[XmlArray("Repositories")]
		[XmlArrayItem("Repository")]
		public List<RepositoryInfoBaseSerializationModel> Repositories { get; set; }
	}

	/// <summary>
	/// ServerUri is kept as text and turned back into a Uri on copy.
	/// </summary>
	[Serializable]
	public class SvnRepositoryInfoSerializationModel : RepositoryInfoBaseSerializationModel {
		public SvnRepositoryInfoSerializationModel() {
		}
		public SvnRepositoryInfoSerializationModel(IRepositoryInfo repositoryInfo)
			: base(repositoryInfo) {
			SvnRepositoryInfo info = (SvnRepositoryInfo)repositoryInfo;
			AuthenticationInfo = new AuthenticationInfoSerializationModel(info.AuthenticationInfo);
			// Convert.ToString of a null Uri gives an empty string, which CopyToRepositoryInfo
			// turns back into null.
			ServerUri = Convert.ToString(info.ServerUri);
		}
		public string ServerUri { get; set; }
		public AuthenticationInfoSerializationModel AuthenticationInfo { get; set; }

		[XmlIgnore]
		public override VersionControlType VersionControl {
			get { return VersionControlType.Svn; }
		}
		public override void CopyToRepositoryInfo(IRepositoryInfo repositoryInfo) {
			base.CopyToRepositoryInfo(repositoryInfo);
			SvnRepositoryInfo info = (SvnRepositoryInfo)repositoryInfo;
			// Empty or missing text becomes null. Any other text must be an absolute URI, or the
			// Uri constructor throws UriFormatException.
			info.ServerUri = string.IsNullOrEmpty(ServerUri) ? null : new Uri(ServerUri);
			// AuthenticationInfo comes from the document; if that element was missing, it is null
			// here.
			AuthenticationInfo.CopyToAuthenticationInfo(info.AuthenticationInfo);
		}
	}

	/// <summary>
	/// Same layout as the SVN model but with the TFS authentication model. The authentication type
	/// is restored from the document or, when it is absent, inferred from the address and user.
	/// </summary>
	[Serializable]
	public class TfsRepositoryInfoSerializationModel : RepositoryInfoBaseSerializationModel {
		public TfsRepositoryInfoSerializationModel() {
		}
		public TfsRepositoryInfoSerializationModel(IRepositoryInfo repositoryInfo)
			: base(repositoryInfo) {
			TfsRepositoryInfo info = (TfsRepositoryInfo)repositoryInfo;
			AuthenticationInfo = new TfsAuthenticationInfoSerializationModel(info.TfsAuthenticationInfo);
			ServerUri = Convert.ToString(info.ServerUri);
		}
		public string ServerUri { get; set; }
		public TfsAuthenticationInfoSerializationModel AuthenticationInfo { get; set; }

		[XmlIgnore]
		public override VersionControlType VersionControl {
			get { return VersionControlType.Tfs; }
		}
		public override void CopyToRepositoryInfo(IRepositoryInfo repositoryInfo) {
			base.CopyToRepositoryInfo(repositoryInfo);
			TfsRepositoryInfo info = (TfsRepositoryInfo)repositoryInfo;
			info.ServerUri = string.IsNullOrEmpty(ServerUri) ? null : new Uri(ServerUri);
			AuthenticationInfo.CopyToAuthenticationInfo(info.TfsAuthenticationInfo);
            // A stored authentication type wins, so the inference below runs only for documents
            // that had none.
            if (AuthenticationInfo.AuthenticationType != null)
                return;
            // An address whose text contains ".visualstudio.com/" or "dev.azure.com/" gives Vsts.
            // Otherwise an empty user gives CurrentWindowsUser and any user name gives Basic.
            // AbsoluteUri lowers the host's case, so the case-sensitive Contains still matches a
            // host typed in capitals.
            bool isVsts = info.ServerUri != null && (info.ServerUri.AbsoluteUri.Contains(".visualstudio.com/") || info.ServerUri.AbsoluteUri.Contains("dev.azure.com/"));
			info.TfsAuthenticationInfo.AuthenticationType = isVsts ? TfsAuthenticationType.Vsts :
				string.IsNullOrEmpty(AuthenticationInfo.User) ? TfsAuthenticationType.CurrentWindowsUser : TfsAuthenticationType.Basic;
		}
	}

	/// <summary>
	/// Adds a repository name beside the server address and the authentication block.
	/// </summary>
	[Serializable]
	public class VaultRepositoryInfoSerializationModel : RepositoryInfoBaseSerializationModel {
		public VaultRepositoryInfoSerializationModel() {
		}
		public VaultRepositoryInfoSerializationModel(IRepositoryInfo repositoryInfo)
			: base(repositoryInfo) {
			VaultRepositoryInfo info = (VaultRepositoryInfo)repositoryInfo;
			ServerUri = Convert.ToString(info.ServerUri);
			Repository = info.Repository;
			AuthenticationInfo = new AuthenticationInfoSerializationModel(info.AuthenticationInfo);
		}
		public string ServerUri { get; set; }
		public AuthenticationInfoSerializationModel AuthenticationInfo { get; set; }
		public string Repository { get; set; }

		[XmlIgnore]
		public override VersionControlType VersionControl {
			get { return VersionControlType.Vault; }
		}
		public override void CopyToRepositoryInfo(IRepositoryInfo repositoryInfo) {
			base.CopyToRepositoryInfo(repositoryInfo);
			VaultRepositoryInfo info = (VaultRepositoryInfo)repositoryInfo;
			info.ServerUri = string.IsNullOrEmpty(ServerUri) ? null : new Uri(ServerUri);
			info.Repository = Repository;
			AuthenticationInfo.CopyToAuthenticationInfo(info.AuthenticationInfo);
		}
	}

	/// <summary>
	/// Carries only the shared name and folder fields, so the base copy is the whole restore.
	/// </summary>
	[Serializable]
	public class WorkingFolderRepositoryInfoSerializationModel : RepositoryInfoBaseSerializationModel {
		public WorkingFolderRepositoryInfoSerializationModel() {
		}
		public WorkingFolderRepositoryInfoSerializationModel(IRepositoryInfo repositoryInfo)
			: base(repositoryInfo) {
			Guard.CheckObjectType(typeof(WorkingFolderRepositoryInfo), repositoryInfo);
		}
		[XmlIgnore]
		public override VersionControlType VersionControl {
			get { return VersionControlType.WorkingFolder; }
		}
	}

}
