using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Devart.Shell.Common.Utils;
using Devart.Shell.Integration;

namespace Devart.Shell
{
	/// <summary>
	/// Uses the culture (=language) from the setting "culture" and calls Localize (=UI language/language dll) for all Devart assemblies at startup and on assembly load
	/// </summary>
	class UICultureService : IDisposable, IUICultureService
	{
		/// <summary>
		/// Specific or neutral culture (=language) of which the language resources are loaded
		/// </summary>
		readonly CultureInfo _culture;

		public UICultureService(IShell shell)
		{
			// A missing setting falls back to the current UI culture; an unknown name makes the
			// CultureInfo constructor throw.
			var cultureName = shell.GetConfigurationSetting("culture");
			// get the default culture when no culture-name is supplied
			_culture = (cultureName != null) ? new CultureInfo(cultureName) : CultureInfo.CurrentUICulture;

			// Localize() all already loaded Devart referenced assemblies
			foreach (var ass in AppDomain.CurrentDomain.GetAssemblies())
				LocalizeDevartAssemblies(ass);
			// The handler is subscribed after the existing assemblies are handled, so later loads
			// are localized too.
			AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;
		}

		public void Dispose()
		{
			// Unsubscribing stops the application domain's static event from keeping this instance
			// alive.
			AppDomain.CurrentDomain.AssemblyLoad -= OnAssemblyLoad;
		}

		CultureInfo IUICultureService.ResourcesLanguage { get { return _culture; } }

		void LocalizeDevartAssemblies(Assembly assembly)
		{
			// check whether this is a product assembly located beside the executing one
			if (!assembly.FullName.Contains("Devart") || assembly.IsDynamic || assembly.ReflectionOnly ||
				!FileUtils.ArePathsEqual(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
				Path.GetDirectoryName(assembly.Location)))
				return;

			// get LocalizableResources attribute
			foreach (LocalizableResourcesAttribute attr in assembly.GetCustomAttributes(typeof(LocalizableResourcesAttribute), true))
				attr.Localize(_culture);
		}

		private void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
		{
			LocalizeDevartAssemblies(args.LoadedAssembly);
		}
	}
}
