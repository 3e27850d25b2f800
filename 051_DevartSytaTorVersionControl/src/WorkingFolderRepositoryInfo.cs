/*
 * Describes a plain working folder with no server fields, only the base name and folders.
 */
namespace Devart.SytaTor.VersionControl
{
    public class WorkingFolderRepositoryInfo : RepositoryInfoBase
    {
        public override VersionControlType VersionControl {
            get
            {
                return VersionControlType.WorkingFolder;
            }
        }
    }
}
