/*
 * Wraps a Visual Studio text line marker behind ITextMarker and also acts as that marker's client.
 * Setting Marker deletes any previous marker, marks the object valid and syncs the tooltip style.
 * The type, priority and span members act on the marker only while IsValid is true. Delete is the
 * single teardown path, reached directly or when Visual Studio reports the marker invalidated: it
 * unadvises and invalidates the marker, then removes this object from its owning
 * VsTextMarkerCollection. The editor reads tooltips through GetTipText, and change notifications
 * are passed on to the collection.
 */
#region Using directives

using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.SytaTor.Vs;
using Devart.SytaTor;
using System.Drawing;
using Devart.SytaTor.Utils;
using Devart.Shell;

#endregion

namespace Devart.SytaTor.Vs
{
	public class VsTextMarker : ITextMarker, IVsTextMarkerClient
	{
		public VsTextMarker(VsTextMarkerCollection owner)
		{
			collection = owner;
		}

		/// <summary>
		/// Maps the own marker types to editor marker type numbers, with Breakpoint and
		/// CurrentDebugLine sharing one; unlisted types go to ByCaretService, and a negative answer
		/// from it becomes 0.
		/// </summary>
		public static int ConvertMarkerType(TextMarkerType type)
		{
			switch (type)
			{
				case TextMarkerType.Breakpoint:
				case TextMarkerType.CurrentDebugLine:
					return 4;
				
				case TextMarkerType.ExecutionPointer:
					return 6;
				
				case TextMarkerType.SmartTagMarker:
					return 9;
			
				case TextMarkerType.Invalid:
					return 0;
				
				case TextMarkerType.ExplicitTEStart:
					return 33;
			
				case TextMarkerType.ExplicitTEEnd:
					return 34;

				default:
					// Needs both the global service provider entry and ByCaretService; if either
					// is missing, the as casts yield null and the calls below throw.
					IVsServiceProvider serviceProvider = ServiceManager.Globals[VsConfigRes.ServiceProvider] as IVsServiceProvider;
					ByCaretService byCaret = ((IServiceProvider)serviceProvider).GetService(typeof(ByCaretService)) as ByCaretService;

					int Result = byCaret.ConvertMarkerType(type);
					if (Result < 0)
						return 0;

					return Result;
			}
		}

		#region ITextMarker Members
		/// <summary>
		/// Gets or sets the text marker object, which provides access
		/// to Visual Studio IVsTextManager2 services.
		/// </summary>
		public IVsTextLineMarker Marker
		{
			get { return marker; }

			set
			{
				// Assigning the same marker does nothing; a different one first goes through
				// Delete, which, if the old marker was valid, also removes this object from its
				// collection and clears that reference.
				if (this.marker != value)
				{
					Delete();
					marker = value;

					if (marker != null)
					{
						isValid = true;
						SetToolTipStyle();
					}
				}
			}
		}

		private void SetToolTipStyle()
		{
			if (marker == null)
				return;

			uint VisualStyle;

			marker.GetVisualStyle(out VisualStyle);
			// The flag value 16 is set in the visual style only when ToolTip is non-empty, and
			// cleared otherwise.
			if (ToolTip == null || ToolTip == String.Empty)
			{
				VisualStyle &= ~((uint)16);
			}
			else
			{
				VisualStyle |= (uint)16;
			}
			marker.SetVisualStyle(VisualStyle);
		}

		/// <summary>
		/// Gets or sets whether a text marker is still valid. 
		/// </summary>
		public bool IsValid
		{
			get { return isValid; }
			set
			{
				if (isValid != value)
					isValid = value;
			}
		}

		/// <summary>
		/// Gets or sets a semantic type of the mark.
		/// </summary>
		public TextMarkerType MarkerType
		{
			get { return markerType; }
			set
			{
				markerType = value;

				// Without a valid marker only the field is stored.
				if (IsValid)
				{
					marker.SetType(ConvertMarkerType(markerType));
					// The smart tag style replaces the whole visual style with 2, which also drops
					// any tooltip flag set earlier.
					if (markerType == TextMarkerType.SmartTagMarker)
						marker.SetVisualStyle((uint)2);
				}
			}
		}

		/// <summary>
		/// Gets a priority of this marker.
		/// </summary>
		public int Priority
		{
			get
			{
				int priority = 0; 
				if (IsValid)
					marker.GetPriorityIndex(out priority);
				return priority;
			}
		}

		/// <summary>
		/// Gets or sets a marker span.
		/// </summary>
		public Rectangle TextSpan
		{
			get
			{
				if (IsValid)
				{
					Microsoft.VisualStudio.TextManager.Interop.TextSpan[] span = new Microsoft.VisualStudio.TextManager.Interop.TextSpan[1];
					marker.GetCurrentSpan(span);
					return new Rectangle(span[0].iStartIndex, span[0].iStartLine, span[0].iEndIndex - span[0].iStartIndex, span[0].iEndLine - span[0].iStartLine);
				}
				// An invalid marker reports Rectangle(-1, -1, 0, 0).
				return new Rectangle(-1,-1,0,0);
			}
			set
			{
				if (IsValid)
					marker.ResetSpan(value.Top, value.Left, value.Bottom, value.Right);
			}
		}

		/// <summary>
		/// Gets or sets a tool tip text.
		/// </summary>
		public string ToolTip
		{
			get { return toolTip; }
			set
			{
				toolTip = value;
				SetToolTipStyle();
			}
		} 

		/// <summary>
		/// Delete this marker.
		/// </summary>
		public void Delete()
		{
			if (IsValid)
			{
				// isValid is cleared first, so any nested call to Delete returns at once.
				isValid = false;
				marker.UnadviseClient();
				marker.Invalidate();
				marker = null;
				// The collection reference is cleared after removal, so OnAfterMarkerChange stops
				// forwarding changes.
				collection.Remove(this);
				collection = null;
			}
		}

		#endregion
		#region IVsTextMarkerClient

		public int ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
		{
			// Marker commands are not handled; a fixed failure code is returned.
			return -2147221244;
		}

		public int GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem, string[] pbstrText, uint[] pcmdf)
		{
			return VSConstants.E_NOTIMPL;
		}

		public int GetTipText(IVsTextMarker pMarker, string[] pbstrText)
		{
			// pbstrText must have at least one element; the editor receives the current ToolTip,
			// which may be empty.
			pbstrText[0] = ToolTip;
			return VSConstants.S_OK;
		}

		public void MarkerInvalidated()
		{
		   // Invalidation reported by Visual Studio goes through the same Delete path as an
		   // explicit delete.
		   Delete();
		}

		/// <summary>
		/// Notifies the owning collection, if any; after Delete, collection is null.
		/// </summary>
		public int OnAfterMarkerChange(IVsTextMarker pMarker)
		{
			if (collection != null)
				collection.OnMarkerChange(this);
			return VSConstants.S_OK;
		}

		public void OnAfterSpanReload()
		{
		}

		public void OnBeforeBufferClose()
		{
		}

		public void OnBufferSave(string pszFileName)
		{
		}

		#endregion
		#region Private fields

		private bool isValid;
		private string toolTip = string.Empty;
		private IVsTextLineMarker marker;
		private TextMarkerType markerType;
		private VsTextMarkerCollection collection;

		#endregion
	}
}
