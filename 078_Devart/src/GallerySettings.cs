/*
 * Holds process-wide settings for a panel that links to a gallery page: product name, link, and
 * two close flags, read and written by string key. It also holds a visibility flag whose changes
 * raise registered handlers. Closing the panel (when allowed) or following the link (when
 * configured to close) hides it and stores a future date in the "Shell" option group.
 * ShouldShowGalleryLink later compares today against that date.
 */
using System;
using Devart.Shell;
using Devart.Shell.Utils;

internal sealed class GallerySettings : IPropertyProvider
{
	private bool _canBeVisible = true;

	public static string ProductNameProperty = "ProductName";
	public static string GalleryLinkProperty = "GalleryLink";
	public static string AllowCloseProperty = "AllowClose";
	public static string CloseAfterLinkClickedProperty = "CloseAfterLinkCliked";

	private static object padlock = new object();
	private static GallerySettings galery;

	private string _productName;
	private string _galleryLink;
	private bool _allowUserClose;
	private bool _closeAfterLinkCliked;
	private EventHandler _lsteners;

	private GallerySettings()
	{
	}

	/// <summary>
	/// Double-checked locking: the lock is taken only while no instance exists, and the second null
	/// test stops two threads that both passed the first test from creating two instances.
	/// </summary>
	public static GallerySettings GetInstance()
	{
		if (galery == null)
		{
			lock (padlock)
			{
				if (galery == null)
				{
					galery = new GallerySettings();
				}
			}
		}

		return galery;
	}

	public bool IsVisible()
	{
		return _canBeVisible;
	}

	public void SetVisible(bool canBeVisible)
	{
		// Handlers fire only on an actual change, so repeated SetVisible(false) calls notify once.
		if (canBeVisible != _canBeVisible)
		{
			_canBeVisible = canBeVisible;

			if (_lsteners != null)
				_lsteners(this, EventArgs.Empty);
		}
	}

	public void AddChangedHandler(EventHandler value)
	{
		// Lock-free add: the combined delegate is stored only if the field still holds the value
		// read. Otherwise the newer value is taken and the combine retried, so concurrent adds or
		// removes are not lost.
		EventHandler currentHandler = _lsteners;
		EventHandler priorHandler;

		do
		{
			priorHandler = currentHandler;
			EventHandler newHandler = (EventHandler)Delegate.Combine(priorHandler, value);
			currentHandler = System.Threading.Interlocked.CompareExchange(ref _lsteners, newHandler, priorHandler);
		}
		while (currentHandler != priorHandler);
	}

	/// <summary>
	/// Uses the same compare-and-retry loop as AddChangedHandler; removing a handler that is not
	/// registered leaves the list unchanged.
	/// </summary>
	public void RemoveChangedHandler(EventHandler value)
	{
		EventHandler currentHandler = _lsteners;
		EventHandler priorHandler;

		do
		{
			priorHandler = currentHandler;
			EventHandler newHandler = (EventHandler)Delegate.Remove(priorHandler, value);
			currentHandler = System.Threading.Interlocked.CompareExchange(ref _lsteners, newHandler, priorHandler);
		}
		while (currentHandler != priorHandler);
	}

	public bool IsPropertySupported(string propertyName)
	{
		// Null, empty or whitespace names are unsupported; other names must match a key exactly,
		// since the comparison is ordinal and case-sensitive.
		if (string.IsNullOrWhiteSpace(propertyName))
			return false;

		return string.Equals(propertyName, ProductNameProperty, StringComparison.Ordinal)
			|| string.Equals(propertyName, GalleryLinkProperty, StringComparison.Ordinal)
			|| string.Equals(propertyName, AllowCloseProperty, StringComparison.Ordinal)
			|| string.Equals(propertyName, CloseAfterLinkClickedProperty, StringComparison.Ordinal);
	}

	public object GetProperty(string propertyName)
	{
		if (string.Equals(propertyName, ProductNameProperty, StringComparison.Ordinal))
			return _productName;
		else if (string.Equals(propertyName, GalleryLinkProperty, StringComparison.Ordinal))
			return _galleryLink;
		else if (string.Equals(propertyName, AllowCloseProperty, StringComparison.Ordinal))
			return _allowUserClose;
		else if (string.Equals(propertyName, CloseAfterLinkClickedProperty, StringComparison.Ordinal))
			return _closeAfterLinkCliked;

		// Unlike IsPropertySupported, an unknown or null name throws here.
		throw new NotSupportedException(string.Format("The property {0} is not supported.", propertyName));
	}

	public void SetProperty(string propertyName, object value)
	{
		if (string.Equals(propertyName, ProductNameProperty, StringComparison.Ordinal))
		{
			// Any value is stored through ToString, so a null value throws NullReferenceException.
			_productName = value.ToString();
			return;
		}
		else if (string.Equals(propertyName, GalleryLinkProperty, StringComparison.Ordinal))
		{
			_galleryLink = value.ToString();
			return;
		}
		else if (string.Equals(propertyName, AllowCloseProperty, StringComparison.Ordinal))
		{
			// The unboxing cast requires a boxed bool; any other type throws InvalidCastException.
			_allowUserClose = (bool)(value);
			return;
		}
		else if (string.Equals(propertyName, CloseAfterLinkClickedProperty, StringComparison.Ordinal))
		{
			_closeAfterLinkCliked = (bool)(value);
			return;
		}

		throw new NotSupportedException(string.Format("The property {0} is not supported.", propertyName));
	}

	public void CloseIfAllowed()
	{
		if (_allowUserClose)
		{
			ShowLastDate();
			SetVisible(false);
		}
	}

	public void OpenGalleryLink()
	{
		MiscUtils.OpenLinkNewWindow(_galleryLink);
		if (_closeAfterLinkCliked)
		{
			ShowLastDate();
			SetVisible(false);
		}
	}

	private static void ShowLastDate()
	{
		Random r = new Random();
		// Next(14) yields 0 to 13, so the delay is 14 to 27 days; for example 5 gives a date 19
		// days after today at midnight.
		int nextCloseDataInt = 14 + r.Next(14);

		DateTime nextDate = DateTime.Now.Date.AddDays(nextCloseDataInt);

		IOptionGroup optionGroup = ServiceManager.Options.StartEditGroup("Shell");
		// If the option group cannot be opened for editing, no date is stored.
		if (optionGroup != null)
		{
			optionGroup.SetValue("DateToShowVsGalleryLink", nextDate);

			ServiceManager.Options.FinishEditGroup("Shell", true);
		}
	}

	public static bool ShouldShowGalleryLink()
	{
		// Without the command registered, the link is never offered.
		if (ServiceManager.Commands.FindCommand("OpenVisualStudioGalleyLink", "Standard") == null)
			return false;

		object data = ServiceManager.Options.GetValue("Shell", "DateToShowVsGalleryLink");
		// A missing or non-DateTime value yields false, as does any date still in the future; the
		// link shows from the stored day on.
		if (data is DateTime)
		{
			if (DateTime.Now.Date >= (DateTime)data)
				return true;
			
			return false;
		}

		return false;
	}
}
