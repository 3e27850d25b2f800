/*
 * Registers two shortcut schemes, "Default" and "MSSMS", each passing its own type and name to the
 * base component, plus an empty "TextComparer" context named from a resource type.
 */
using Devart.Shell;
using Devart.Shell.Core;

namespace aw;

[ShortcutSchemeAddonAttribute("Default")]
internal class DefaultShortcutScheme : ShortcutSchemeComponent
{
    public DefaultShortcutScheme()
        : base(typeof(DefaultShortcutScheme), "Default")
    {
    }
}

[ShortcutSchemeAddonAttribute("MSSMS")]
internal class SsmsShortcutScheme : ShortcutSchemeComponent
{
    public SsmsShortcutScheme()
        : base(typeof(SsmsShortcutScheme), "MSSMS")
    {
    }
}

[ShortcutContextAttribute(Id = "TextComparer", Name = "ContextTextComparer", Resource = typeof(Devart.SytaTor.TextCompareSR))]
internal sealed class TextComparerShortcutContext : IShortcutContextComponent
{
}
