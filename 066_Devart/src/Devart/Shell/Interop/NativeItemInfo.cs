/*
 * Plain value struct holding a handle, a kind, bounds and ten integer slots. C# structs default to
 * sequential layout, so the declaration order is the memory order; CS0169 is suppressed for these
 * fields.
 */
using Devart.Shell.Interop;
using System;
namespace Devart.Shell.Interop {
    internal struct NativeItemInfo {
        #pragma warning disable CS0169
        public IntPtr Handle;
        public int Kind;
        public System.Drawing.Rectangle Bounds;
        public int FirstValue;
        public int SecondValue;
        public int ThirdValue;
        public int FourthValue;
        public int FifthValue;
        public int SixthValue;
        public int SeventhValue;
        public int EighthValue;
        public int NinthValue;
        public int TenthValue;
        #pragma warning restore CS0169
    }
}
