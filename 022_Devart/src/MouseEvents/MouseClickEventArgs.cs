/*
 * Mouse event arguments that add a click location and the pressed buttons to the event source held
 * by the base class; both values are stored at construction and only read afterwards.
 */
namespace MouseEvents
{
	using Devart.SytaTor.LanguageService;
	using System.Drawing;
	using System.Windows.Forms;
	internal class MouseClickEventArgs : rLiYuO1if23JJ88IQIK.MouseEventArgsBase
	{
		private System.Drawing.Point location;
		/// <summary>
		/// MouseButtons is a flags enum, so this can hold a combination such as Left | Right.
		/// </summary>
		private System.Windows.Forms.MouseButtons buttons;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public MouseClickEventArgs(WXVxuy1RIR5TZ10RvXI.EventSource source, System.Drawing.Point location, System.Windows.Forms.MouseButtons buttons) : base(source)
		{
			this.location = location;
			this.buttons = buttons;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public System.Drawing.Point GetLocation()
		{
			return location;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public System.Windows.Forms.MouseButtons GetButtons()
		{
			return buttons;
		}
	}
}
