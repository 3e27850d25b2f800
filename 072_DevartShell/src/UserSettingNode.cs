/*
 * Tree node describing one user setting or a grouping entry for display, holding its setting info,
 * label, description, sort position and child nodes. The first constructor wraps a real setting
 * built from provider type, category and obsolete names; the second creates a grouping node using
 * UserSettingInfo.Empty. SubNodes is created in both constructors and has no setter, so it is
 * never null and children are added through the list itself.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Devart.Shell
{
    [DebuggerDisplay("{DisplayName}")]
    internal sealed class UserSettingNode
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserSettingNode(string settingsProviderType, string category, string[] obsolete, string displayName,
            string description, int position)
        {
            Setting = new UserSettingInfo(category, settingsProviderType, obsolete);
            DisplayName = displayName;
            Description = description;
            Position = position;
            SubNodes = new List<UserSettingNode>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserSettingNode(string displayName, string description, int position)
        {
            Setting = UserSettingInfo.Empty;
            DisplayName = displayName;
            Description = description;
            Position = position;
            SubNodes = new List<UserSettingNode>();
        }

        public UserSettingInfo Setting { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public string DisplayName { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public string Description { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public int Position { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public List<UserSettingNode> SubNodes { [MethodImpl(MethodImplOptions.NoInlining)] get; }
    }
}
