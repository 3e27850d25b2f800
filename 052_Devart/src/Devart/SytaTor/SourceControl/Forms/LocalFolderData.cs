/*
 * Supplies RepositoryFolderData with a getter and setter lambda that read and write LocalFolder on
 * a RepositoryInfoBase.
 */
using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.SourceControl.Forms
{
	class LocalFolderData : RepositoryFolderData
	{
		public LocalFolderData()
			: base((RepositoryInfoBase info) => info.LocalFolder,
			       (RepositoryInfoBase info, string value) => { info.LocalFolder = value; })
		{
		}
	}
}
