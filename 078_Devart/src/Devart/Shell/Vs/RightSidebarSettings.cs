using System;
using System.Collections.Generic;
using System.Threading;
using Devart.Shell.Utils;

namespace Devart.Shell.Vs
{
	/// <summary>
	/// This class implements <see cref="IPropertyProvider"/> and holds the settings of the right sidebar.
	/// </summary>
	/// <seealso cref="ServiceManager.Options"/>
	sealed class RightSidebarSettings: IPropertyProvider
	{
		#region private fields
		private bool _visible = true;
		private string _productName;
		private string _galleryUrl;
		private bool _allowClose = false;
		private bool _closeAfterLinkCliked = false;
		private EventHandler _visibleChanged;
		private static object _syncRoot= new object();
		private static  RightSidebarSettings _instance = null;
		#endregion
		#region public fields

		/// <summary>
		/// Property name of the product name shown on the sidebar.
		/// </summary>
		public static readonly string PropProductName= "ProductName";
		/// <summary>
		/// Property name to set the path of gallery which opened by right sidebar.
		/// </summary>
		public static readonly string PropGalleryLink= "GalleryLink";
		/// <summary>
		/// Property name that indicates whether the sidebar can be closed manually.
		/// </summary>
		public static readonly string PropAllowClose="AllowClose";
		/// <summary>
		/// Property name that indicates whether the sidebar should be closed after opening the gallery.
		/// </summary>
		public static readonly string PropCloseAfterLinkCliked="CloseAfterLinkCliked";
		#endregion
		#region private methods
		private RightSidebarSettings()
		{
		}
		#endregion

		#region public methods

		/// <summary>
		/// Provides a static accessor for the instance of class.
		/// </summary>
		public static RightSidebarSettings Instance
		{
			get
			{
				// The unlocked check skips the lock once the instance exists; the second check
				// inside the lock stops two threads that both saw null from each creating an
				// instance.
				if(_instance == null)
				{
					lock(_syncRoot)
					{
						if(_instance == null)
						{
							_instance = new RightSidebarSettings();
						}
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// Gets or sets whether the sidebar should be visible.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				return _visible;
			}
			set
			{
				// Setting the same value raises no event, so VisibleChanged fires only on a real
				// change.
				if(value != _visible)
				{
					_visible = value;
					if(_visibleChanged != null)
					{
						_visibleChanged(this, EventArgs.Empty);
					}
				}
			}
		}
		#region events

		/// <summary>
		/// Occurs when visibility is changed.
		/// </summary>
		public event EventHandler VisibleChanged
		{
			add
			{
				EventHandler handler = _visibleChanged;
				EventHandler compared;
				// Lock-free subscribe: retry until no other thread replaced the delegate between
				// the read and the swap, so no concurrent subscription is lost.
				do
				{
					compared = handler;
					EventHandler newVal = (EventHandler) Delegate.Combine(compared, value);
					handler = Interlocked.CompareExchange<EventHandler>(ref _visibleChanged, newVal, compared);
				}
				while(handler != compared);
			}
			remove
			{
				EventHandler handler = _visibleChanged;
				EventHandler compared;
				// Same retry loop as add; removing a handler that was never added leaves the list
				// unchanged.
				do
				{
					compared = handler;
					EventHandler newVal = (EventHandler) Delegate.Remove(compared, value);
					handler = Interlocked.CompareExchange<EventHandler>(ref _visibleChanged, newVal, compared);
				}
				while(handler != compared);
			}
		}

		#endregion
		#endregion

		#region IPropertyProvider Members

		/// <summary>
		/// Provides information that a given property is supported by a provider.
		/// </summary>
		/// <param name="name">The name of the property.</param>
		/// <returns>True if a provider supports the property.</returns>
		public bool IsPropertySupported(string name)
		{
			// Null, empty and whitespace names are reported as unsupported rather than thrown on.
			if (string.IsNullOrWhiteSpace(name))
			{
				return false;
			}

			return string.Equals(name, PropProductName, StringComparison.Ordinal) ||
				   string.Equals(name, PropGalleryLink, StringComparison.Ordinal) ||
				   string.Equals(name, PropAllowClose, StringComparison.Ordinal) ||
				   string.Equals(name, PropCloseAfterLinkCliked, StringComparison.Ordinal);
		}

		/// <summary>
		/// Provides a value for a given property.
		/// </summary>
		/// <param name="name">The name of the property that the value should be retrieved for.</param>
		/// <returns> The value of the property specified.</returns>
		public object GetProperty(string name)
		{
			if(string.Equals(name, PropProductName, StringComparison.Ordinal))
			{
				return _productName;
			}
			else if(string.Equals(name, PropGalleryLink, StringComparison.Ordinal))
			{
				return _galleryUrl;
			}
			else if(string.Equals(name, PropAllowClose, StringComparison.Ordinal))
			{
				return _allowClose;
			}
			else if(string.Equals(name, PropCloseAfterLinkCliked, StringComparison.Ordinal))
			{
				return _closeAfterLinkCliked;
			}

			// Unknown names throw here, unlike IsPropertySupported which returns false; callers
			// can check support first.
			throw new NotSupportedException(string.Format("The property {0} is not supported.", name));
		}

		/// <summary>
		/// Sets a value for a given property.
		/// </summary>
		/// <param name="name">The name of the property that the value should be set for.</param>
		/// <param name="value">The object containing the new value for the property.</param>
		public void SetProperty(string name, object value)
		{
			if(string.Equals(name, PropProductName, StringComparison.Ordinal))
			{
				// A null value throws here; any non-string value is stored as its ToString text.
				_productName = value.ToString();
			}
			else if(string.Equals(name, PropGalleryLink, StringComparison.Ordinal))
			{
				_galleryUrl = value.ToString();
			}
			else if(string.Equals(name, PropAllowClose, StringComparison.Ordinal))
			{
				// The cast throws unless value is a boxed bool.
				_allowClose = (bool) value;
			}
			else if(string.Equals(name, PropCloseAfterLinkCliked, StringComparison.Ordinal))
			{
				_closeAfterLinkCliked = (bool) value;
			}
			else
			{
				throw new NotSupportedException(string.Format("The property {0} is not supported.", name));
			}
		}
		/// <summary>
		/// Used to close window.
		/// </summary>
		public void CloseSidebar()
		{
			// When closing is not allowed the call does nothing, and no date is saved.
			if(_allowClose)
			{
				SaveCurrentDate();
				IsVisible = false;
			}
		}
		/// <summary>
		/// Use to open the gallery by the link.
		/// </summary>
		/// <seealso cref="PropGalleryLink"/>
		public void GoToGallery()
		{
			// The link opens first, so the gallery is shown even when the sidebar stays visible.
			MiscUtils.OpenLinkNewWindow(_galleryUrl);

			if(_closeAfterLinkCliked)
			{
				SaveCurrentDate();
				IsVisible = false;
			}
		}
		/// <summary>
		/// Stores the date on which the gallery link may show again: today plus 14 to 27 days, so a
		/// close on the 1st hides the link until somewhere between the 15th and the 28th.
		/// </summary>
		private static void SaveCurrentDate()
		{
			Random rnd = new System.Random();
			int days = 14 + rnd.Next(14);
			DateTime date = (DateTime.Now.Date).AddDays(days);

			IOptionGroup group= ServiceManager.Options.StartEditGroup("Shell");
			// If the option group cannot be opened, nothing is stored and the previous date stays
			// in effect.
			if(group != null)
			{
				group.SetValue("DateToShowVsGalleryLink", date);
				ServiceManager.Options.FinishEditGroup("Shell",true);
			}
		}

		/// <summary>
		/// Determines, whether the command "OpenVisualStudioGalleyLink" is registered and the saved date to show the link has been reached.
		/// </summary>
		public static bool CanShowGalleryLink()
		{
			if(ServiceManager.Commands.FindCommand("OpenVisualStudioGalleyLink", "Standard") == null)
			{
				return false;
			}

			object date = ServiceManager.Options.GetValue("Shell", "DateToShowVsGalleryLink");
			// A missing or non-DateTime stored value means no link is shown at all, so the date
			// must have been saved once before the link appears.
			if(date is DateTime)
			{
				// Only the date part is compared, so the link shows from the start of the saved
				// day.
				if(DateTime.Now.Date < (DateTime) date)
				{
					return false;
				}
				else return true;
			}


			return false;
		}
		#endregion
	}
}
