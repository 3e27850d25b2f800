/*
 * Supplies RepositoryFolderData with a getter and setter lambda that read and write RemoteFolder
 * on a RepositoryInfoBase.
 */
using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.SourceControl.Forms
{
	class RemoteFolderData : RepositoryFolderData
	{
		public RemoteFolderData()
			: base((RepositoryInfoBase info) => info.RemoteFolder,
			       (RepositoryInfoBase info, string value) => { info.RemoteFolder = value; })
		{
		}
	}
}
