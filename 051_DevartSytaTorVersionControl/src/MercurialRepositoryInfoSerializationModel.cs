/*
 * Serializable model for a Mercurial repository that adds only the server URI to the base model:
 * the saving constructor copies it from a live repository object, and CopyToRepositoryInfo copies
 * it back after the base fields.
 */
namespace Devart.SytaTor.VersionControl
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class MercurialRepositoryInfoSerializationModel : RepositoryInfoBaseSerializationModel
    {
        public MercurialRepositoryInfoSerializationModel()
        {
        }

        // This constructor is used for saving
        public MercurialRepositoryInfoSerializationModel(IRepositoryInfo repositoryInfo)
            : base(repositoryInfo)
        {
            // A repository object of any other type makes this cast throw.
            MercurialRepositoryInfo info = (MercurialRepositoryInfo)repositoryInfo;

            this.ServerUri = info.ServerUri;
        }

        public string ServerUri { get; set; }

        /// <summary>
        /// Fixed by the type, so it is kept out of the XML.
        /// </summary>
        [XmlIgnore]
        public override VersionControlType VersionControl
        {
            get
            {
                return VersionControlType.Mercurial;
            }
        }

        public override void CopyToRepositoryInfo(IRepositoryInfo repositoryInfo)
        {
            base.CopyToRepositoryInfo(repositoryInfo);
            ((MercurialRepositoryInfo)repositoryInfo).ServerUri = this.ServerUri;
        }
    }
}
