/*
 * Declares five shortcut-scheme components for the QueryBuilder feature. Each carries a
 * ShortcutSchemeAddon attribute and hands its own type and a scheme name to the
 * ShortcutSchemeComponent base. None adds members or behaviour of its own.
 */
using Devart.Shell;
using Devart.Shell.Core;

namespace QueryBuilderExtensions {

    /// <summary>
    /// Every class here passes the same string to the attribute and to the base constructor, so a
    /// new scheme should keep both names identical.
    /// </summary>
    [ShortcutSchemeAddon("Default", Feature="QueryBuilder")]
    class DefaultShortcutScheme : ShortcutSchemeComponent
    {
        public DefaultShortcutScheme() : base(typeof(DefaultShortcutScheme), "Default") { }
    }

    [ShortcutSchemeAddon("BDS", Feature = "QueryBuilder")]
    class BdsShortcutScheme : ShortcutSchemeComponent
    {
        public BdsShortcutScheme() : base(typeof(BdsShortcutScheme), "BDS") { }
    }

    [ShortcutSchemeAddon("MSSMS", Feature = "QueryBuilder")]
    class MssmsShortcutScheme : ShortcutSchemeComponent
    {
        public MssmsShortcutScheme() : base(typeof(MssmsShortcutScheme), "MSSMS") { }
    }

    [ShortcutSchemeAddon("OracleSqlDeveloper", Feature = "QueryBuilder")]
    class OracleSqlDeveloperShortcutScheme : ShortcutSchemeComponent
    {
        public OracleSqlDeveloperShortcutScheme() : base(typeof(OracleSqlDeveloperShortcutScheme), "OracleSqlDeveloper") { }
    }

    [ShortcutSchemeAddon("VC6", Feature="QueryBuilder")]
    class Vc6ShortcutScheme : ShortcutSchemeComponent
    {
        public Vc6ShortcutScheme() : base(typeof(Vc6ShortcutScheme), "VC6") { }
    }
}
