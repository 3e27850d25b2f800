/*
 * Maps a Git repository's settings to and from a serializable model. The saving constructor reads
 * values from a live repository object, and CopyToRepositoryInfo writes them back after the base
 * model has copied its shared fields. SSH and HTTP credentials travel in their own nested models,
 * which these same two paths fill and read.
 */
namespace Devart.SytaTor.VersionControl
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class GitRepositoryInfoSerializationModel : RepositoryInfoBaseSerializationModel
    {
        public GitRepositoryInfoSerializationModel()
        {
        }

        // This constructor is used for saving
        public GitRepositoryInfoSerializationModel(IRepositoryInfo repositoryInfo)
            : base(repositoryInfo)
        {
            // The cast throws InvalidCastException if the caller passes any other repository type.
            GitRepositoryInfo info = (GitRepositoryInfo)repositoryInfo;

            this.ServerUri = info.ServerUri;
            this.UserName = info.UserName;
            this.Mail = info.Mail;
            this.Branch = info.Branch;

            this.SshInfo = new SshInfoSerializationModel(info.SshInfo);
            this.HttpAuthenticationInfo = new HttpAuthenticationInfoSerializationModel(info.HttpInfo);
        }

        public string ServerUri { get; set; }

        public SshInfoSerializationModel SshInfo { get; set; }

        public HttpAuthenticationInfoSerializationModel HttpAuthenticationInfo { get; set; }

        public string UserName { get; set; }

        public string Mail { get; set; }

        public string Branch { get; set; }

        /// <summary>
        /// Excluded from XML because the value is fixed by the model type and is not stored data.
        /// </summary>
        [XmlIgnore]
        public override VersionControlType VersionControl
        {
            get
            {
                return VersionControlType.Git;
            }
        }

        public override void CopyToRepositoryInfo(IRepositoryInfo repositoryInfo)
        {
            base.CopyToRepositoryInfo(repositoryInfo);

            GitRepositoryInfo info = (GitRepositoryInfo)repositoryInfo;

            info.ServerUri = this.ServerUri;
            info.UserName = this.UserName;
            info.Mail = this.Mail;
            info.Branch = this.Branch;

            // Needs both nested models to be set, as the saving constructor does; they write into
            // the live object's existing SshInfo and HttpInfo instead of assigning new ones.
            this.SshInfo.CopyToSshInfo(info.SshInfo);
            this.HttpAuthenticationInfo.CopyToAuthenticationInfo(info.HttpInfo);
        }
    }
}
