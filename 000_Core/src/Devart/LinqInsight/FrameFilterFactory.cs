namespace Devart.LinqInsight
{
	internal static class FrameFilterFactory
	{
		/// <summary>
		/// The stack filter of the settings as they are saved, or their defaults.
		/// </summary>
		internal static Profiler.DTO.FilterSnapshot Create()
		{
			var settings = new ProjectSettings.FilterSettings();
			settings.EnsureInitialized();
			return settings.CreateSnapshot();
		}
	}
}
