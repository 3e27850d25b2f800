/// <summary>
/// Integer command IDs that match the numbers CommandRegistrar passes to AddCommand, e.g.
/// SecurityMenu 24, ExportDataMenu 80 and PageStorage 96. CommandRegistrar writes those numbers as
/// literals, so changing a value here does not change that registration.
/// </summary>
sealed class CommandIds
{
	public const int CommandSlot13 = 13;
	public const int CommandSlot16 = 16;
	public const int CommandSlot17 = 17;
	public const int GenerateDdlMenu = 18;
	public const int ExecuteScriptMenu = 19;
	public const int DataImportMenu = 20;
	/// <summary>
	/// Declared among the menu IDs but valued 80, above CommandSlot64.
	/// </summary>
	public const int ExportDataMenu = 80;
	public const int SecurityMenu = 24;
	public const int CommandSlot25 = 25;
	public const int SchemaComparisonMenu = 32;
	public const int DataComparisonMenu = 33;
	public const int SqlFormatterMenu = 34;
	public const int CommandSlot48 = 48;
	public const int CommandSlot51 = 51;
	public const int CommandSlot52 = 52;
	public const int CommandSlot64 = 64;

	// data editor commands:
	public const int PageStorage = 96;
	public const int PageTriggerAdvanced = 101;

	/// <summary>
	/// From here the IDs are written in hex: 0x100 is 256, so CommandSlot262 is 0x106 and
	/// CommandSlot264 to CommandSlot267 are 0x108 to 0x10b; no constant here has 0x105.
	/// </summary>
	public const int F1Help = 0x100;
	public const int About = 0x101;
	public const int Feedback = 0x102;
	public const int CheckUpdates = 0x103;
	public const int SuggestFeature = 0x104;
	public const int CommandSlot262 = 0x106;
	public const int NewSchemaSnapshotMenu = 0x107;
	public const int CommandSlot264 = 0x108;
	public const int CommandSlot265 = 0x109;
	public const int CommandSlot266 = 0x10a;
	public const int CommandSlot267 = 0x10b;
	public const int VisitVsGallery = 0x10c;
	public const int VersionControlManager = 0x10d;
	public const int VersionControlAliases = 0x10e;
}
