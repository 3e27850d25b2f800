using System.Runtime.Serialization;

/// <summary>
/// The package's settings file (SettingsStorage.SettingsStore): the settings of the package.
/// </summary>
[DataContract(Name = "ExtensionSettings")]
internal sealed class ExtensionSettings
{
	[DataMember(Name = "Settings")]
	internal Devart.LinqInsight.VSPackage.Settings Settings { get; private set; }

	/// <summary>
	/// Fills what the file did not hold with the defaults.
	/// </summary>
	internal void oXQFfS7Utp()
	{
		if (Settings == null)
			Settings = new Devart.LinqInsight.VSPackage.Settings();
		Settings.ProvideDefaults();
	}
}
