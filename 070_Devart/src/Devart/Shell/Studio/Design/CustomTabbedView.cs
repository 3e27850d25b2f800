/*
 * A tabbed document view that reports custom paint styles as non-skin styles, registers its own
 * set of drag listeners, and supplies its own controller. It also exposes two notification events,
 * which other code fires through the internal Raise methods. Handlers are added and removed with a
 * compare-and-swap loop, so concurrent subscriptions do not overwrite each other.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.DragEngine;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraBars.Docking2010.Dragging;

namespace Devart.Shell.Studio.Design
{
	internal class CustomTabbedView : TabbedView
	{
		private EventHandler customNotification;

		private DocumentEventHandler customDocumentNotification;

		/// <summary>
		/// When the paint style name is one of the custom paint styles, this returns false;
		/// otherwise it uses the base rule.
		/// </summary>
		protected override bool IsSkinPaintStyle
		{
			get
			{
				if (Devart.Shell.Controls.CustomPaintStyles.IsCustomPaintStyle(PaintStyleName))
				{
					return false;
				}
				return base.IsSkinPaintStyle;
			}
		}

		/// <summary>
		/// Invokes the current delegate once and does nothing when there are no subscribers.
		/// </summary>
		internal void RaiseCustomNotification()
		{
			customNotification?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Wraps the given document in a new DocumentEventArgs for the subscribers and does nothing
		/// when none are attached.
		/// </summary>
		internal void RaiseCustomDocumentNotification(BaseDocument document)
		{
			if (customDocumentNotification != null)
			{
				customDocumentNotification(this, new DocumentEventArgs(document));
			}
		}

		/// <summary>
		/// The base method is not called here, so these six listeners, registered in this order,
		/// are the full set this override adds; CustomDocumentDragListener takes the third slot.
		/// </summary>
		protected override void RegisterListeners(BaseUIView view)
		{
			view.RegisterUIServiceListener(new DocumentManagerUIViewRegularDragListener());
			view.RegisterUIServiceListener(new DocumentManagerUIViewReorderingListener());
			view.RegisterUIServiceListener(new CustomDocumentDragListener());
			view.RegisterUIServiceListener(new DocumentManagerUIViewDockingListener());
			view.RegisterUIServiceListener(new DocumentManagerUIViewFloatingDragListener());
			view.RegisterUIServiceListener(new DocumentManagerUIViewUIInteractionListener());
		}

		/// <summary>
		/// Returns a CustomTabbedViewController bound to this view.
		/// </summary>
		protected override IBaseViewController CreateController()
		{
			return new CustomTabbedViewController(this);
		}

		public event EventHandler CustomNotification
		{
			add
			{
				EventHandler eventHandler = customNotification;
				EventHandler eventHandler2;
				// The loop retries until CompareExchange finds the field unchanged since it was
				// read. For example, if another thread subscribes between the read and the swap,
				// the combined delegate is rebuilt from the new value.
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref customNotification, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = customNotification;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					// Delegate.Remove drops the last matching occurrence of the handler. Removing
					// the only handler leaves the field null.
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref customNotification, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		public event DocumentEventHandler CustomDocumentNotification
		{
			add
			{
				DocumentEventHandler documentEventHandler = customDocumentNotification;
				DocumentEventHandler documentEventHandler2;
				// Uses the same lock-free retry loop for the document notification field.
				do
				{
					documentEventHandler2 = documentEventHandler;
					DocumentEventHandler value2 = (DocumentEventHandler)Delegate.Combine(documentEventHandler2, value);
					documentEventHandler = System.Threading.Interlocked.CompareExchange(ref customDocumentNotification, value2, documentEventHandler2);
				}
				while ((object)documentEventHandler != documentEventHandler2);
			}
			remove
			{
				DocumentEventHandler documentEventHandler = customDocumentNotification;
				DocumentEventHandler documentEventHandler2;
				do
				{
					documentEventHandler2 = documentEventHandler;
					DocumentEventHandler value2 = (DocumentEventHandler)Delegate.Remove(documentEventHandler2, value);
					documentEventHandler = System.Threading.Interlocked.CompareExchange(ref customDocumentNotification, value2, documentEventHandler2);
				}
				while ((object)documentEventHandler != documentEventHandler2);
			}
		}
	}
}
