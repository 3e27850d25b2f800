/*
 * Pairs a strip image with a collection of ContextMenuItemInfo entries. Both are fixed at
 * construction, but the collection stays mutable through Items.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Devart.Shell.Compare
{
    public sealed class ContextMenuInfo
    {
        readonly ICollection<ContextMenuItemInfo> items;
        readonly Image stripImages;

        #region Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ContextMenuInfo(Image stripImages)
            : this(stripImages, new List<ContextMenuItemInfo>())
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ContextMenuInfo(Image stripImages, ICollection<ContextMenuItemInfo> items)
        {
            this.stripImages = stripImages;
            this.items = items;
        }

		#endregion

		#region Properties

        public ICollection<ContextMenuItemInfo> Items { [MethodImpl(MethodImplOptions.NoInlining)] get { return items; } }

        public Image StripImages { [MethodImpl(MethodImplOptions.NoInlining)] get { return stripImages; } }

		#endregion
    }
}
