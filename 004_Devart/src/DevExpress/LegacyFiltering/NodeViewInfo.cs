/*
 * Lays out filter tree nodes from the shared metrics of FilterControlViewInfo: each node has a
 * Top/Left origin and a cached text width. A group adds the heights of its subnodes, is as wide as
 * its widest one, and places them below itself.
 */
using System.Drawing;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.Utils.Frames;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
namespace DevExpress.LegacyFiltering
{
	public abstract class NodeViewInfo
	{
		protected Node fOwner;
		public int Top;
		public int Left;
		int fWidth;
		int fTextWidth;
		Rectangle fTextBounds;
		Rectangle fNodeBounds;
		public abstract int Height { get; }
		public abstract void UpdateBounds();
		public NodeViewInfo(Node owner) {
			fOwner = owner;
			Top = FilterControlViewInfo.DefaultTopMargin;
			Left = FilterControlViewInfo.DefaultLeftMargin;
		}
		protected internal FilterControlViewInfo ControlViewInfo { get {return fOwner.OwnerControl.FilterViewInfo;} }
		public virtual int Width { get {return fWidth;} set {fWidth = value;} }
		protected virtual int TextWidth { get {return fTextWidth;} set {fTextWidth = value;} }
		public Rectangle TextBounds {get {return fTextBounds;}}
		public Rectangle NodeBounds {get {return fNodeBounds;}}
		public virtual void CalcTextBounds(DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs info) {
			// A TextWidth of 0 means the text is not measured yet, and ClearViewInfo resets it to
			// 0. Any nonzero width is kept, and the rectangles are not rebuilt.
			if(TextWidth == 0) {
				TextWidth = LabelInfoHelper.GetFullWidth(fOwner,info,fOwner.LabelInfo,info.ViewInfo.Appearance.Font,info.ViewInfo.Appearance.GetStringFormat()) + 6;
				CalcRects();
			}
		}
		public virtual void CalcRects() {
			// The text rectangle starts TextTop below the node's top and is one line high. The
			// node rectangle is the row height minus the separator.
			fTextBounds = new Rectangle(Left, Top + ControlViewInfo.TextTop, TextWidth, ControlViewInfo.SingleLineHeight);
			fNodeBounds = new Rectangle(Left, Top, TextWidth, ControlViewInfo.NodeHeight - ControlViewInfo.NodeSeparatorHeight);
			if(fOwner.LabelInfo != null)
				fOwner.LabelInfo.ViewInfo.Clear();
		}
		public virtual void ClearViewInfo() {
			fTextWidth = 0;
		}
		public System.Drawing.Size TextSize {get {return fTextBounds.Size;}}
		public System.Drawing.Point TextLocation {get {return fTextBounds.Location;}}
	}
	public class GroupNodeViewInfo : NodeViewInfo
	{
		internal int fComboBoxWidth;
		public GroupNodeViewInfo(Node owner) : base(owner) {}
		public GroupNode Owner {get {return (GroupNode)fOwner;}}
		/// <summary>
		/// Example: a NodeHeight of 20 with subnodes 20 and 60 high gives 100. Nested groups add
		/// their own subnodes through recursion.
		/// </summary>
		public override int Height {
			get {
				int height = 0;
				foreach(Node node in Owner.SubNodes)
					height += node.ViewInfo.Height;
				return ControlViewInfo.NodeHeight + height;
			}
		}
		/// <summary>
		/// Subnodes 30 and 55 wide give 55 plus the indent. A group with no subnodes gives 40 plus
		/// the indent.
		/// </summary>
		public override int Width {
			get {
				int maxWidth = 40;
				foreach(INode node in Owner.SubNodes) {
					int componentWidth = ((Node)(node)).ViewInfo.Width;
					if(componentWidth > maxWidth) maxWidth = componentWidth;
				}
				return maxWidth + ControlViewInfo.LevelIndent;
			}
		}
		public override void CalcTextBounds(DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs info) {
			foreach(INode node in Owner.SubNodes) 
				((Node)(node)).ViewInfo.CalcTextBounds(info);
			base.CalcTextBounds(info);
			// Records Width only after every subnode has been measured.
			fComboBoxWidth = Width;
		}
		public override void ClearViewInfo() {
			fComboBoxWidth = Width;
			foreach(INode node in Owner.SubNodes) 
				((Node)(node)).ViewInfo.ClearViewInfo();
			base.ClearViewInfo();
		}
		public override void UpdateBounds() {
			CalcRects();
			// Each subnode's Top and Left must be set before its UpdateBounds, because CalcRects
			// reads them.
			int subNodeTop = Top + ControlViewInfo.NodeHeight;
			foreach(Node node in Owner.SubNodes) {
				node.ViewInfo.Top = subNodeTop;
				node.ViewInfo.Left = Left + ControlViewInfo.LevelIndent;
				node.ViewInfo.UpdateBounds();
				subNodeTop += node.ViewInfo.Height;
			}
		}
	}
}
