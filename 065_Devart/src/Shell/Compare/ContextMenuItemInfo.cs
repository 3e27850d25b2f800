/*
 * Describes context menu entries. The base type holds a display name and an image index that
 * defaults to -1. The derived types are an Explorer entry that carries the paths it applies to,
 * and a separator entry whose name is empty.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Devart.Shell.Compare
{
    public abstract class ContextMenuItemInfo
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ContextMenuItemInfo(string name)
            : this(name, -1)
        {
        }

        string name = string.Empty;
        /// <summary>
        /// -1 is the value the one-argument constructor passes when the caller gives no index.
        /// </summary>
        int imageIndex = -1;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ContextMenuItemInfo(string name, int imageIndex)
        {
            this.name = name;
            this.imageIndex = imageIndex;
        }

        #region Properties

        public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get { return name; } [MethodImpl(MethodImplOptions.NoInlining)] set { name = value; } }
        public int ImageIndex { [MethodImpl(MethodImplOptions.NoInlining)] get { return imageIndex; } [MethodImpl(MethodImplOptions.NoInlining)] set { imageIndex = value; } }

        #endregion
    }

    public sealed class ExplorerContextMenuItemInfo : ContextMenuItemInfo
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExplorerContextMenuItemInfo(List<string> itemPaths) : base("E&xplorer")
        {
            // The list is stored as given, not copied, so later changes made by the caller show
            // through ItemPaths.
            ItemPaths = itemPaths;
        }
        public List<string> ItemPaths { [MethodImpl(MethodImplOptions.NoInlining)]
        get; [MethodImpl(MethodImplOptions.NoInlining)]
        private set; }
    }

    public sealed class SeparatorContextMenuItemInfo : ContextMenuItemInfo
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SeparatorContextMenuItemInfo() : base(string.Empty)
        {
        }
    }
}
