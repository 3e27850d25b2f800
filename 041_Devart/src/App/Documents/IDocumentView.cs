/*
 * Declares a dual COM interface for a document view: settable state flags and layout numbers,
 * refresh, save and close calls, accessors that return COM interface pointers, a three-argument
 * Execute, Navigate and a read-only Title.
 */
namespace App.Documents {
    /// <summary>
    /// This fixed GUID is the interface's identity to COM clients, so changing it breaks callers
    /// built against the current value.
    /// </summary>
    [System.Runtime.InteropServices.Guid("1840034B-4D43-4A5C-BF15-B8C10578C18F")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    internal interface IDocumentView {
        /// <summary>
        /// Member order fixes the vtable slots of this dual interface, so inserting or reordering
        /// members shifts every later slot for early-bound clients.
        /// </summary>
        bool IsEnabled { get; set; }
        bool IsVisible { get; set; }
        bool IsLocked { get; set; }
        bool IsReadOnly { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        int Position { get; set; }
        int Level { get; set; }
        void Refresh();
        void Save();
        void Close();
        object Owner {
            // Object results cross COM as interface pointers rather than VARIANTs.
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        DocumentItem GetDocument();
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        object GetSelection();
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        object GetChildren();
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        object GetContext();
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        object Execute([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object p0, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object p1, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object p2);
        void Navigate(string p0);
        string Title { get; }
    }
}
