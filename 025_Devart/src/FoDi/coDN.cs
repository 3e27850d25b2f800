/*
 * Four shortcut scheme components, each tagged with a scheme name through
 * ShortcutSchemeAddonAttribute and returning a stream for the XML resource of the matching name.
 * The resource is looked up with AssemblyUtils.FindResource in the assembly of the instance's
 * runtime type, so the XML must be embedded alongside the class that serves it.
 */
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Resources;

namespace FoDi
{
	[ShortcutSchemeAddonAttribute("Default")]
	internal class DefaultShortcutScheme : IShortcutSchemeComponent
	{
        public System.IO.Stream GetScheme() => AssemblyUtils.FindResource(GetType().Assembly, "Default.xml");
    }

    [ShortcutSchemeAddonAttribute("BDS")]
    internal class BdsShortcutScheme : IShortcutSchemeComponent
    {
        public System.IO.Stream GetScheme() => AssemblyUtils.FindResource(GetType().Assembly, "BDS.xml");
    }

    [ShortcutSchemeAddonAttribute("MSSMS")]
    internal class SsmsShortcutScheme : IShortcutSchemeComponent
    {
        public System.IO.Stream GetScheme() => AssemblyUtils.FindResource(GetType().Assembly, "MSSMS.xml");
    }

    [ShortcutSchemeAddonAttribute("OracleSqlDeveloper")]
    internal class OracleSqlDeveloperShortcutScheme : IShortcutSchemeComponent
    {
        public System.IO.Stream GetScheme() => AssemblyUtils.FindResource(GetType().Assembly, "OracleSqlDeveloper.xml");
    }
}
