/*
 * Wraps the Windows shell context menu for a set of files or folders that share one parent folder,
 * and exposes it as a tree of ExplorerMenuItem objects. A constructor binds the parent folder
 * through the desktop IShellFolder, parses each name into an item ID list, and asks the folder for
 * IContextMenu and IContextMenu2. QueryMenu has the shell fill a native popup menu, then walks it,
 * recursing into submenus, to build ExplorerMenuItem objects. InvokeMenuItem runs a chosen item by
 * its command ID. The native menu, the COM interfaces and the ID lists stay held until Dispose
 * releases them.
 */
using Devart.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Devart.Shell.Compare
{
    /// <summary>
    /// One node of the tree that GetMenuItems builds: either a separator, or an entry with a
    /// command ID, text, an optional image, enabled and checked state, and child items.
    /// </summary>
    public class ExplorerMenuItem
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExplorerMenuItem()
        {
            // SubMenu starts empty rather than null, so GetMenuItems can add children directly and
            // count them to drop empty submenus. New items start enabled.
            SubMenu = new List<ExplorerMenuItem>();
            Enable = true;
        }
        public int ID { [MethodImpl(MethodImplOptions.NoInlining)]
        get; [MethodImpl(MethodImplOptions.NoInlining)]
        internal set; }
        public bool Separator { [MethodImpl(MethodImplOptions.NoInlining)]
        get; [MethodImpl(MethodImplOptions.NoInlining)]
        internal set; }
        public List<ExplorerMenuItem> SubMenu { [MethodImpl(MethodImplOptions.NoInlining)]
        get; [MethodImpl(MethodImplOptions.NoInlining)]
        private set; }
        public string Text { [MethodImpl(MethodImplOptions.NoInlining)]
        get; [MethodImpl(MethodImplOptions.NoInlining)]
        internal set; }
        public Image Image { [MethodImpl(MethodImplOptions.NoInlining)]
        get; [MethodImpl(MethodImplOptions.NoInlining)]
        internal set; }
        public bool Enable { [MethodImpl(MethodImplOptions.NoInlining)]
        get; [MethodImpl(MethodImplOptions.NoInlining)]
        internal set; }
        public bool Checked { [MethodImpl(MethodImplOptions.NoInlining)]
        get; [MethodImpl(MethodImplOptions.NoInlining)]
        internal set; }
    }

    public class ExplorerMenuProvider : IDisposable
    {
        /// <summary>
        /// Interface IDs read from the Guid attributes of the interop interfaces. They are passed
        /// by ref to shell calls that return a pointer to the requested interface.
        /// </summary>
        private static Guid IID_IShellFolder = typeof(UnsafeNativeMethods.IShellFolder).GUID;
        private static Guid IID_IContextMenu = typeof(UnsafeNativeMethods.IContextMenu).GUID;
        private static Guid IID_IContextMenu2 = typeof(UnsafeNativeMethods.IContextMenu2).GUID;

        /// <summary>
        /// The shell numbers commands from CMD_FIRST up to at most CMD_LAST, so InvokeMenuItem
        /// subtracts CMD_FIRST to get the zero-based offset the shell expects.
        /// </summary>
        private const uint CMD_FIRST = 1;
        private const uint CMD_LAST = 30000;
        /// <summary>
        /// Flags for QueryContextMenu. CMF_EXTENDEDVERBS is added only while Shift is held.
        /// </summary>
        private const uint CMF_EXPLORE = 0x4;
        private const uint CMF_SYNCCASCADEMENU = 0x1000;
        private const uint CMF_EXTENDEDVERBS = 0x100;
        /// <summary>
        /// Flags for InvokeCommand. They declare that the Unicode fields and ptInvoke are filled,
        /// and mirror the Ctrl and Shift keys at the moment of invocation.
        /// </summary>
        private const int CMIC_MASK_UNICODE = 0x4000;
        private const int CMIC_MASK_PTINVOKE = 0x20000000;
        private const int CMIC_MASK_SHIFT_DOWN = 0x10000000;
        private const int CMIC_MASK_CONTROL_DOWN = 0x40000000;
        private const int SW_SHOWNORMAL = 1;
        private const int MAX_PATH = 260;
        private const int MENU_TEXT_LENGTH = 256;
        private const int STRRET_WSTR = 0;
        private const uint SHGDN_FORPARSING = 0x8000;
        private const uint MF_BYPOSITION = 0x400;
        private const uint MFS_GRAYED = 0x3;
        private const uint MFS_DISABLED = 0x3;
        private const uint MFS_CHECKED = 0x8;
        private const uint WM_INITMENUPOPUP = 0x117;
        private const int MIIM_FTYPE = 0x100;
        private const int MIIM_BITMAP = 0x80;
        private const int MIIM_CHECKMARKS = 0x8;
        private const int MFT_SEPARATOR = 0x800;
        private const int HBMMENU_CALLBACK = -1;

        /// <summary>
        /// Managed wrappers over the shell objects. IsValid depends only on oContextMenu, and both
        /// context menu wrappers are set together in GetIContextMenu.
        /// </summary>
        private UnsafeNativeMethods.IContextMenu oContextMenu = null;
        private UnsafeNativeMethods.IContextMenu2 oContextMenu2 = null;
        private UnsafeNativeMethods.IShellFolder oDesktopFolder = null;
        private UnsafeNativeMethods.IShellFolder oCurrentFolder = null;

        /// <summary>
        /// Raw handles: the popup menu created by QueryMenu, and the two interface pointers
        /// obtained in GetIContextMenu. Dispose releases them.
        /// </summary>
        private IntPtr mhMenu = IntPtr.Zero;
        private IntPtr mpCM = IntPtr.Zero;
        private IntPtr mpCM2 = IntPtr.Zero;

        /// <summary>
        /// Item ID lists relative to oCurrentFolder, one per input, in input order.
        /// ParseDisplayName allocates them and Dispose frees them. Entries left at zero are skipped
        /// when freeing.
        /// </summary>
        private IntPtr[] items;
        /// <summary>
        /// Parsing path of the parent folder. GetShellFolder sets it, and InvokeMenuItem passes it
        /// as the working directory.
        /// </summary>
        private string parentPath;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExplorerMenuProvider(ICollection<string> paths)
        {
            items = new IntPtr[paths.Count];
            int i = 0;
            foreach (string path in paths)
            {
                // Only the first path's directory is bound. Every later path is parsed by file
                // name inside that same folder, so the paths must share one parent.
                if (oCurrentFolder == null)
                    oCurrentFolder = GetShellFolder(Path.GetDirectoryName(path));

                uint pchEaten = 0;
                int pdwAttributes = 0;
                IntPtr lpID = IntPtr.Zero;
                // Turns the bare name into an ID list relative to the folder. The returned ID goes
                // into items at the same index as its path.
                oCurrentFolder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, Path.GetFileName(path),
                    ref pchEaten, ref lpID, ref pdwAttributes);

                items[i] = lpID;
                i++;
            }
            // The context menu is requested only after all IDs are collected, so the shell treats
            // the paths as one selection.
            GetIContextMenu();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExplorerMenuProvider(FileInfo[] fileInfos)
        {
            // Takes the folder from the first file's DirectoryName before the loop. An empty array
            // therefore fails at index 0.
            oCurrentFolder = GetShellFolder(fileInfos[0].DirectoryName);
            items = new IntPtr[fileInfos.Length];
            int i = 0;
            foreach (FileInfo fileInfo in fileInfos)
            {
                uint pchEaten = 0;
                int pdwAttributes = 0;
                IntPtr lpID = IntPtr.Zero;
                oCurrentFolder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, fileInfo.Name, ref pchEaten, ref lpID, ref pdwAttributes);

                items[i] = lpID;
                i++;
            }
            GetIContextMenu();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExplorerMenuProvider(DirectoryInfo[] directoryInfos)
        {
            // Binds the parent of the first directory and parses each directory by its Name within
            // it.
            oCurrentFolder = GetShellFolder(directoryInfos[0].Parent.FullName);
            items = new IntPtr[directoryInfos.Length];
            int i = 0;
            foreach (DirectoryInfo directoryInfo in directoryInfos)
            {
                uint pchEaten = 0;
                int pdwAttributes = 0;
                IntPtr lpID = IntPtr.Zero;
                oCurrentFolder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, directoryInfo.Name, ref pchEaten, ref lpID, ref pdwAttributes);

                items[i] = lpID;
                i++;
            }
            GetIContextMenu();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetIContextMenu()
        {
            // Asks the folder for one IContextMenu covering all items. mpCM stays zero if the
            // shell returns none.
            oCurrentFolder.GetUIObjectOf(IntPtr.Zero, (uint)items.Length, items, ref IID_IContextMenu, IntPtr.Zero, ref mpCM);
            if (mpCM != IntPtr.Zero)
            {
                // IContextMenu2 is needed because GetMenuItems forwards WM_INITMENUPOPUP through
                // HandleMenuMsg to fill submenus. Both wrappers are created only when both
                // pointers exist, so IsValid is false if either step fails.
                Marshal.QueryInterface(mpCM, ref IID_IContextMenu2, out mpCM2);
                if (mpCM2 != IntPtr.Zero)
                {
                    oContextMenu = (UnsafeNativeMethods.IContextMenu)Marshal.GetTypedObjectForIUnknown(mpCM, typeof(UnsafeNativeMethods.IContextMenu));
                    oContextMenu2 = (UnsafeNativeMethods.IContextMenu2)Marshal.GetTypedObjectForIUnknown(mpCM2, typeof(UnsafeNativeMethods.IContextMenu2));
                }
            }
        }

        /// <summary>
        /// False when GetIContextMenu could not get both interfaces. QueryMenu then returns an
        /// empty list.
        /// </summary>
        public bool IsValid { [MethodImpl(MethodImplOptions.NoInlining)]
        get { return oContextMenu != null; } }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ExplorerMenuItem> QueryMenu()
        {
            List<ExplorerMenuItem> menu = new List<ExplorerMenuItem>();
            if (IsValid)
            {
                // The handle is kept in mhMenu so that Dispose can destroy it after the tree has
                // been built.
                mhMenu = UnsafeNativeMethods.CreatePopupMenu();
                // Example: with Shift held the flags are 0x4 + 0x1000 + 0x100 = 0x1104. A positive
                // return means the shell added commands; otherwise the list stays empty.
                if (oContextMenu.QueryContextMenu(mhMenu, 0, CMD_FIRST, CMD_LAST,
                    CMF_EXPLORE + CMF_SYNCCASCADEMENU
                    + (((Control.ModifierKeys & Keys.Shift) != 0) ? CMF_EXTENDEDVERBS : 0)) > 0)
                {
                    GetMenuItems(menu, mhMenu);
                }
            }
            return menu;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InvokeMenuItem(ExplorerMenuItem menuItem)
        {
            NativeMethods.CMINVOKECOMMANDINFOEX info = new NativeMethods.CMINVOKECOMMANDINFOEX();
            info.cbSize = Marshal.SizeOf(typeof(NativeMethods.CMINVOKECOMMANDINFOEX));
            // A small numeric lpVerb is read by the shell as a command offset, not a verb string.
            // Example: an item with ID 5 is sent as offset 4, because IDs start at CMD_FIRST = 1.
            info.lpVerb = (IntPtr)(menuItem.ID - CMD_FIRST);
            info.lpDirectory = parentPath;
            info.lpVerbW = (IntPtr)(menuItem.ID - CMD_FIRST);
            info.lpDirectoryW = parentPath;
            // Example: with only Ctrl held, the mask is 0x4000 + 0x20000000 + 0x40000000 =
            // 0x60004000. ptInvoke is sent as the zero point.
            info.fMask = CMIC_MASK_UNICODE + CMIC_MASK_PTINVOKE +
                ((Control.ModifierKeys & Keys.Control) != 0 ? CMIC_MASK_CONTROL_DOWN : 0) +
                ((Control.ModifierKeys & Keys.Shift) != 0 ? CMIC_MASK_SHIFT_DOWN : 0);
            info.ptInvoke = new NativeMethods.POINT();
            info.nShow = SW_SHOWNORMAL;
            // Needs a provider where IsValid is true, since oContextMenu is null otherwise. The ID
            // must come from the menu built by QueryMenu.
            oContextMenu.InvokeCommand(ref info);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private UnsafeNativeMethods.IShellFolder GetShellFolder(string path)
        {
            IntPtr hDesktop = IntPtr.Zero;
            UnsafeNativeMethods.SHGetDesktopFolder(ref hDesktop);
            oDesktopFolder = (UnsafeNativeMethods.IShellFolder)Marshal.GetTypedObjectForIUnknown(hDesktop,
                                                                                    typeof(UnsafeNativeMethods.IShellFolder));

            IntPtr pidlRoot = IntPtr.Zero;
            uint pchEaten = 0;
            int pdwAttributes = 0;
            oDesktopFolder.ParseDisplayName(
                IntPtr.Zero,
                IntPtr.Zero,
                path,
                ref pchEaten,
                ref pidlRoot,
                ref pdwAttributes);

            //set folder path
            IntPtr pStrRet = Marshal.AllocCoTaskMem(MAX_PATH * 2 + sizeof(UInt32));
            // The STRRET type field is written before the call. The buffer holds that field plus
            // room for MAX_PATH UTF-16 characters.
            Marshal.WriteInt32(pStrRet, 0, STRRET_WSTR);
            oDesktopFolder.GetDisplayNameOf(pidlRoot, SHGDN_FORPARSING, pStrRet);

            StringBuilder buffer = new StringBuilder(MAX_PATH);
            // Copies the returned name into the builder, at most MAX_PATH characters.
            UnsafeNativeMethods.StrRetToBuf(pStrRet, pidlRoot, buffer, MAX_PATH);
            Marshal.FreeCoTaskMem(pStrRet);
            pStrRet = IntPtr.Zero;

            parentPath = buffer.ToString();

            //get operated folder
            IntPtr hCurrentFolder = IntPtr.Zero;
            oDesktopFolder.BindToObject(pidlRoot, IntPtr.Zero, ref IID_IShellFolder, ref hCurrentFolder);
            // The absolute ID list is needed only for the name and the bind, so it is freed as
            // soon as the bind is done.
            Marshal.FreeCoTaskMem(pidlRoot);

            return (UnsafeNativeMethods.IShellFolder)Marshal.GetTypedObjectForIUnknown(hCurrentFolder,
                                                                                typeof(UnsafeNativeMethods.IShellFolder));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetMenuItems(List<ExplorerMenuItem> itemList, IntPtr mhMenu)
        {
            // True means a separator here would be redundant, as at the start or right after
            // another separator. Adding a normal item sets it to false.
            bool needAdSeparator = true;
            // The count is read again on each pass, and i runs from 0 to count - 1.
            for (int i = 0; i <= Devart.Common.UnsafeNativeMethods.GetMenuItemCount(mhMenu) - 1; i++)
            {
                if (IsSeparatorItem(mhMenu, i))
                {
                    if (!needAdSeparator)
                    {
                        needAdSeparator = true;
                        itemList.Add(new ExplorerMenuItem() { Separator = true });
                    }
                    continue;
                }

                ExplorerMenuItem item = new ExplorerMenuItem();
                item.ID = UnsafeNativeMethods.GetMenuItemID(mhMenu, i);
                StringBuilder buffer = new StringBuilder(MENU_TEXT_LENGTH);
                UnsafeNativeMethods.GetMenuString(mhMenu, i, buffer, buffer.Capacity, MF_BYPOSITION);

                // Entries whose text comes back empty are skipped without changing
                // needAdSeparator.
                if (buffer.Length == 0)
                    continue;
                item.Text = buffer.ToString();

                uint state = UnsafeNativeMethods.GetMenuState(mhMenu, i, MF_BYPOSITION);
                // Both masks are 0x3, so Enable is true only when neither of the two low state
                // bits is set. Example: a state of 0x1 gives false.
                item.Enable = ((state & MFS_GRAYED) == 0) && ((state & MFS_DISABLED) == 0);
                bool isChecked = (state & MFS_CHECKED) != 0;
                item.Image = GetItemImage(mhMenu, i, isChecked);
                // Checked is reported only when no image was found. A checked entry that has a
                // check-mark bitmap shows it as its Image instead.
                item.Checked = isChecked && item.Image == null;

                IntPtr subMenu = UnsafeNativeMethods.GetSubMenu(mhMenu, i);

                if (subMenu != IntPtr.Zero)
                {
                    // Sending WM_INITMENUPOPUP through IContextMenu2 lets the shell fill submenus
                    // that it populates on demand. lParam packs the position in the low word and 1
                    // in the high word; position 3 gives 0x10003.
                    oContextMenu2.HandleMenuMsg(WM_INITMENUPOPUP, subMenu, (IntPtr)MakeLong((ushort)i, 1));
                    if (UnsafeNativeMethods.GetMenuItemCount(subMenu) > 0)
                        GetMenuItems(item.SubMenu, subMenu);

                    // A submenu left without usable children is dropped together with its parent
                    // entry.
                    if (item.SubMenu.Count == 0)
                        continue;
                }
                needAdSeparator = false;
                itemList.Add(item);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsSeparatorItem(IntPtr mhMenu, int position)
        {
            NativeMethods.MENUITEMINFO info = new NativeMethods.MENUITEMINFO();
            info.cbSize = Marshal.SizeOf(typeof(NativeMethods.MENUITEMINFO));
            info.fMask = MIIM_FTYPE;
            UnsafeNativeMethods.GetMenuItemInfo(mhMenu, position, true, ref info);
            return (info.fType & MFT_SEPARATOR) != 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Color GetBackgroundColor(Bitmap image)
        {
            // Counts black corners: at most two black corners picks white as the background, three
            // or four picks black.
            int blackCounter = 0;
            // Compares whole ARGB values, so only fully opaque black corners count.
            if (image.GetPixel(0, 0).ToArgb() == Color.Black.ToArgb())
                blackCounter++;
            if (image.GetPixel(image.Width - 1, 0).ToArgb() == Color.Black.ToArgb())
                blackCounter++;
            if (image.GetPixel(0, image.Height - 1).ToArgb() == Color.Black.ToArgb())
                blackCounter++;
            if (image.GetPixel(image.Width - 1, image.Height - 1).ToArgb() == Color.Black.ToArgb())
                blackCounter++;
            if (blackCounter <= 2)
                return Color.White;
            return Color.Black;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Image GetItemImage(IntPtr mhMenu, int position, bool isChecked)
        {
            // ItemBitmap
            NativeMethods.MENUITEMINFO info = new NativeMethods.MENUITEMINFO();
            info.cbSize = Marshal.SizeOf(typeof(NativeMethods.MENUITEMINFO));
            info.fMask = MIIM_BITMAP;
            UnsafeNativeMethods.GetMenuItemInfo(mhMenu, position, true, ref info);

            // A callback value means the menu owner draws the image. It is treated like having no
            // bitmap, and the check-mark path is taken.
            if (info.hbmpItem != IntPtr.Zero && (int)info.hbmpItem != HBMMENU_CALLBACK)
            {
                NativeMethods.BITMAP bitmap = new NativeMethods.BITMAP();
                // GetObject fills the BITMAP header. bmBits is non-null only for a DIB section, so
                // a 32-bit bitmap without it produces no image.
                UnsafeNativeMethods.GetObject(info.hbmpItem, Marshal.SizeOf<NativeMethods.BITMAP>(bitmap), ref bitmap);

                if (bitmap.bmBitsPixel == 32 && bitmap.bmBits != IntPtr.Zero)
                {
                    // The target format is premultiplied ARGB and the bytes are copied unchanged,
                    // so the source pixels are taken as already premultiplied.
                    Bitmap result = new Bitmap(bitmap.bmWidth, bitmap.bmHeight, PixelFormat.Format32bppPArgb);
                    BitmapData data = result.LockBits(new Rectangle(Point.Empty, result.Size),
                        ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
                    try
                    {
                        // The finally block still unlocks the bits when this early return is
                        // taken.
                        if (data.Scan0 == IntPtr.Zero)
                            return null;
                        // Copies stride × height bytes; a 16×16 image has stride 64, so 1024
                        // bytes. The copy goes through a managed array because Marshal.Copy has no
                        // pointer-to-pointer overload.
                        var len = Math.Abs(data.Stride) * result.Height;
                        var array = new byte[len];
                        Marshal.Copy(bitmap.bmBits, array, 0, len);
                        Marshal.Copy(array, 0, data.Scan0, len);
                    }
                    finally
                    {
                        result.UnlockBits(data);
                    }
                    // Rotate180FlipX equals a vertical flip. It turns DIB rows, which are usually
                    // stored bottom-up, into top-down order.
                    result.RotateFlip(RotateFlipType.Rotate180FlipX);
                    return result;
                }
            }
            // ItemInfo
            else
            {
                info = new NativeMethods.MENUITEMINFO();
                info.cbSize = Marshal.SizeOf(typeof(NativeMethods.MENUITEMINFO));
                info.fMask = MIIM_CHECKMARKS;
                UnsafeNativeMethods.GetMenuItemInfo(mhMenu, position, true, ref info);
                
                Bitmap checkBitmap = null;
                
                // Picks the bitmap that matches the entry's current state. FromHbitmap makes a new
                // Bitmap from the handle, and that Bitmap is disposed after drawing.
                if (isChecked && info.hbmpChecked != IntPtr.Zero)
                    checkBitmap = Bitmap.FromHbitmap(info.hbmpChecked);
                else if (!isChecked && info.hbmpUnchecked != IntPtr.Zero)
                    checkBitmap = Bitmap.FromHbitmap(info.hbmpUnchecked);

                if (checkBitmap != null)
                {
                    Color bgColor = GetBackgroundColor(checkBitmap);
                    Bitmap image = new Bitmap(16, 16);
                    using (Graphics gr = Graphics.FromImage(image))
                    {
                        gr.Clear(bgColor);
                        // Centres the mark using integer division; a 13×13 mark lands at (1, 1).
                        gr.DrawImageUnscaled(checkBitmap, (image.Width - checkBitmap.Width) / 2,
                            (image.Height - checkBitmap.Height) / 2);
                    }
                    checkBitmap.Dispose();
                    // Every pixel equal to bgColor becomes transparent, both the fill and any mark
                    // pixels of the same colour.
                    image.MakeTransparent(bgColor);
                    return image;
                }
            }
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int MakeLong(ushort wLow, ushort wHigh)
        {
            return wLow | (wHigh << 16);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            UnsafeNativeMethods.DestroyMenu(mhMenu);
            mhMenu = IntPtr.Zero;
            // The raw pointers from GetUIObjectOf and QueryInterface hold references separate from
            // the managed wrappers, so each is released on its own here.
            if (mpCM != IntPtr.Zero)
                Marshal.Release(mpCM);
            mpCM = IntPtr.Zero;
            if (mpCM2 != IntPtr.Zero)
                Marshal.Release(mpCM2);
            mpCM2 = IntPtr.Zero;
            if (oContextMenu != null)
                Marshal.ReleaseComObject(oContextMenu);
            oContextMenu = null;
            if (oContextMenu2 != null)
                Marshal.ReleaseComObject(oContextMenu2);
            oContextMenu2 = null;
            Marshal.ReleaseComObject(oDesktopFolder);
            oDesktopFolder = null;
            Marshal.ReleaseComObject(oCurrentFolder);
            oCurrentFolder = null;

            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(items[i]);
                    items[i] = IntPtr.Zero;
                }
            }
        }
    }
}
