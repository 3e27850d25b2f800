namespace Devart.SytaTor.Projects
{
	/// <summary>
	/// Default project build property page.
	/// </summary>
	public class ProjectBuildPropertyPage : ProjectPropertyPage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectBuildPropertyPage"/> class.
		/// </summary>
		public ProjectBuildPropertyPage()
		{
		}
	}
}
