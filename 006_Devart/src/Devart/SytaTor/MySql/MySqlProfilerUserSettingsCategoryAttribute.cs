/*
 * Declares the settings category attribute for the MySQL profiler, keyed "MySqlProfiler" under the
 * "Options" parent at order 180.
 */
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.MySql
{
	public class MySqlProfilerUserSettingsCategoryAttribute : UserSettingsCategoryAttribute
	{
		public const string Category = "MySqlProfiler";

		public MySqlProfilerUserSettingsCategoryAttribute()
			: base(Category)
		{
			Name = "OptionsForm_Profiler";
			Resource = typeof (ProviderSR);
			Order = 180;
			Parent = "Options";
		}
	}
}
