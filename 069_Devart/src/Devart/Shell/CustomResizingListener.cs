/*
 * Extends the docking view's resize listener so that, after a drag ends on a splitter, the
 * splitter collection owning that splitter recalculates its splitter locations.
 */
using DevExpress.XtraBars.Docking2010.Dragging;
using DevExpress.XtraBars.Docking2010.FreeLayoutEngine.Elements;
using DevExpress.XtraBars.Docking2010.Views;

namespace Devart.Shell
{
	internal class CustomResizingListener: DocumentManagerUIViewResizingListener 
	{
		public override void OnDrop(System.Drawing.Point point, DevExpress.XtraBars.Docking2010.DragEngine.ILayoutElement element) 
		{
			base.OnDrop(point, element);
			ISplitterInfo splitterInfo = GetSplitterInfo(element);
			// Only splitter elements that have an owner are handled; any other dropped element
			// gets just the base drop behaviour.
			if (splitterInfo != null && ((IBaseElementInfo)splitterInfo).Owner != null) 
			{
				ISplitterCollection splitterCollection = (ISplitterCollection)((IBaseElementInfo)splitterInfo).Owner;
				splitterCollection.UpdateLocations();
			}
		}
	
		static ISplitterInfo GetSplitterInfo(DevExpress.XtraBars.Docking2010.DragEngine.ILayoutElement element) 
		{
			// The cast throws InvalidCastException if the element is not an
			// IDocumentLayoutElement; the 'as' only turns non-splitter infos into null.
			return ((IDocumentLayoutElement)element).GetElementInfo() as ISplitterInfo;
		}
	}
}
