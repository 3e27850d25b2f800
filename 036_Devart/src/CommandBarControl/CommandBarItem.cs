/*
 * Holds the settings of one command bar control (control type, name, caption, tooltip, position,
 * priority, visibility and a group-start flag) and writes them to or reads them from a stream for
 * the ICacheable cache. The constructor sets every value except the group flag. LoadFromCache
 * reads fields in the same order that SaveToCache writes them, so the two methods must change
 * together. Most setters are private, so after construction only Position and BeginGroup can be
 * changed from outside.
 */
using Devart.Shell.Utils;
using System.IO;
using Devart.Shell;

using global::System.Runtime.CompilerServices;
using Addin.Menus;

namespace AddInCommandBarControl
{
	internal class CommandBarItem : CommandBarControlBase, ICacheable
	{
		/// <summary>
		/// Marks that a group starts at this control. The constructor never sets it, so it stays
		/// false until the property or LoadFromCache assigns it.
		/// </summary>
		private bool beginGroup;
		private CommandBarControlType type;
		private string name;
		private string caption;
		private string tooltip;
		private int position;
		private int priority;
		private bool isVisible;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CommandBarItem()
		{
		}

		/// <summary>
		/// With the defaults, priority is 0 and the control is hidden unless the caller passes
		/// other values.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CommandBarItem(CommandBarControlType type, string name, string caption, string tooltip,
			int pos, int priority = 0, bool isVisible = false)
		{
			this.SetControlType(type);
			this.Name = name;
			this.SetCaption(caption);
			this.SetTooltip(tooltip);
			this.Position = pos;
			this.SetPriority(priority);
			this.SetIsVisible(isVisible);
		}

		#region ICacheable Members

		/// <summary>
		/// Empty: every field keeps its value after this call.
		/// </summary>
		public void DiscardLoadedData()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadFromCache(Stream s)
		{
			// Reads must follow the write order exactly: type byte, name, caption, position,
			// priority, visibility, then group flag. Because the control type is stored as a
			// single byte, it round-trips only for enum values from 0 to 255.
			this.SetControlType((CommandBarControlType)StreamHelper.ReadByte(s));
			this.Name = StreamHelper.ReadString(s);
			this.SetCaption(StreamHelper.ReadString(s));
			this.Position = StreamHelper.ReadInt(s);
			this.SetPriority(StreamHelper.ReadInt(s));
			this.SetIsVisible(StreamHelper.ReadBool(s));
			this.BeginGroup = StreamHelper.ReadBool(s);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveToCache(Stream s)
		{
			// Writes seven values in the order LoadFromCache reads them. A new field must be added
			// at the same spot in both methods, or every later read picks up the wrong bytes.
			StreamHelper.WriteByte(s, (byte)this.GetControlType());
			StreamHelper.WriteString(s, this.Name);
			StreamHelper.WriteString(s, this.GetCaption());
			StreamHelper.WriteInt(s, this.Position);
			StreamHelper.WriteInt(s, this.GetPriority());
			StreamHelper.WriteBool(s, this.GetIsVisible());
			StreamHelper.WriteBool(s, this.BeginGroup);
		}

		#endregion

		public bool BeginGroup
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.beginGroup; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.beginGroup = value; }
		}
		
		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return this.name;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
			private set
            {
                this.name = value;
            }
		}

		/// <summary>
		/// The public setter lets the owner move the control after construction.
		/// </summary>
		public int Position
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.position; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.position = value; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CommandBarControlType GetControlType()
		{
			return this.type;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTooltip()
		{
			return this.tooltip;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetCaption()
		{
			return this.caption;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetPriority()
		{
			return this.priority;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetIsVisible()
		{
			return this.isVisible;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetControlType(CommandBarControlType value)
		{
			this.type = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetCaption(string value)
		{
			this.caption = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetTooltip(string value)
		{
			this.tooltip = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetPriority(int value)
		{
			this.priority = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetIsVisible(bool value)
		{
			this.isVisible = value;
		}
	}
}
