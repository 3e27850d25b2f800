/*
 * Serializable form of a working-folder repository that adds nothing to the base model's fields
 * and reports its type as WorkingFolder. Its constructor lets the base copy run first, then passes
 * the info to Guard.CheckObjectType along with the expected WorkingFolderRepositoryInfo type.
 */
using System;
using System.Xml.Serialization;

namespace Devart.SytaTor.VersionControl
{
	[Serializable]
	public class WorkingFolderRepositoryInfoSerializationModel : RepositoryInfoBaseSerializationModel
	{
		public WorkingFolderRepositoryInfoSerializationModel()
		{
		}

		public WorkingFolderRepositoryInfoSerializationModel(IRepositoryInfo repositoryInfo)
			: base(repositoryInfo)
		{
			Guard.CheckObjectType(typeof(WorkingFolderRepositoryInfo), repositoryInfo);
		}

		/// <summary>
		/// Left out of the XML because the class fixes the type.
		/// </summary>
		[XmlIgnore]
		public override VersionControlType VersionControl
		{
			get { return VersionControlType.WorkingFolder; }
		}
	}
}
