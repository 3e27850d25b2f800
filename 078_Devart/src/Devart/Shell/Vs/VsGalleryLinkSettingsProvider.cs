/*
 * Singleton holding the settings of the gallery link panel, which are read and written by string
 * key through GetProperty and SetProperty. IsShown tracks whether the panel is visible and raises
 * StartShow on each change. Closing the panel, or following the link when the matching flag allows
 * it, stores a future date in the "Shell" options group. ShowGalleyLinkForCurrentComponents shows
 * the panel again only once that date has come.
 */
using System;
using EnvDTE;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.Shell.Vs
{
    internal sealed class VsGalleryLinkSettingsProvider : IPropertyProvider
	{
		#region Fields (and prop)

		/// <summary>
		/// Keys accepted by the property methods; the static constructor sets them, and matching is
		/// ordinal and case-sensitive.
		/// </summary>
		public static string ShellProductName;
		public static string GalleryLink;
		public static string AllowCloseButton;
		public static string CloseAfterLinkClicked;

		private static object syncRoot;
		private static VsGalleryLinkSettingsProvider instance;

		private string that;
		private string shellGalleryLink;
		private bool allowClose;
		private bool closeAfterLinkCliked;
        /// <summary>
        /// Starts true, so the panel counts as shown until it is hidden.
        /// </summary>
        private bool isShown = true;

		#endregion Fields (and prop)

		#region Construct (inc. ctor) & static & Dispose

		static VsGalleryLinkSettingsProvider()
		{
			ShellProductName = "ProductName";
			GalleryLink = "GalleryLink";
			AllowCloseButton = "AllowClose";
			CloseAfterLinkClicked = "CloseAfterLinkCliked";
			syncRoot = new object();
		}

		private VsGalleryLinkSettingsProvider()
		{
		}

		/// <summary>
		/// Created on first use; the second null check under the lock keeps two threads from each
		/// making an instance.
		/// </summary>
		public static VsGalleryLinkSettingsProvider Instance
		{
			get
			{
				if (instance == null)
				{
					lock (syncRoot)
					{
						if (instance == null)
							instance = new VsGalleryLinkSettingsProvider();
					}
				}
				return instance;
			}
		}

		#endregion Construct (inc. ctor) & static & Dispose

		#region Method group «IsPropertySupported»

		/// <summary>
		/// Null, empty or whitespace names are unsupported; otherwise only the four keys match,
		/// exactly.
		/// </summary>
		public bool IsPropertySupported(string propertyName)
		{
			if (string.IsNullOrWhiteSpace(propertyName))
				return false;
			return
				string.Equals(propertyName, VsGalleryLinkSettingsProvider.ShellProductName, StringComparison.Ordinal) ||
				string.Equals(propertyName, VsGalleryLinkSettingsProvider.GalleryLink, StringComparison.Ordinal) ||
				string.Equals(propertyName, VsGalleryLinkSettingsProvider.AllowCloseButton, StringComparison.Ordinal) ||
				string.Equals(propertyName, VsGalleryLinkSettingsProvider.CloseAfterLinkClicked, StringComparison.Ordinal);
		}

		#endregion Method group «IsPropertySupported»

		#region Method group «GetProperty»

		/// <summary>
		/// The two flags come back as boxed bools and the other two values as strings; any other
		/// name throws NotSupportedException.
		/// </summary>
		public object GetProperty(string propertyName)
		{
            if (string.Equals(propertyName, VsGalleryLinkSettingsProvider.ShellProductName, StringComparison.Ordinal))
				return that;
            if (string.Equals(propertyName, VsGalleryLinkSettingsProvider.GalleryLink, StringComparison.Ordinal))
				return shellGalleryLink;
            if (string.Equals(propertyName, VsGalleryLinkSettingsProvider.AllowCloseButton, StringComparison.Ordinal))
				return allowClose;
            if (string.Equals(propertyName, VsGalleryLinkSettingsProvider.CloseAfterLinkClicked, StringComparison.Ordinal))
                return closeAfterLinkCliked;

			throw new NotSupportedException(string.Format("The property {0} is not supported.", propertyName));
		}

		#endregion Method group «GetProperty»

		#region Method group «SetProperty»

		/// <summary>
		/// Text values are stored through ToString; the flag keys need a bool value, otherwise the
		/// cast throws InvalidCastException.
		/// </summary>
		public void SetProperty(string propertyName, object value)
		{
            if (string.Equals(propertyName, VsGalleryLinkSettingsProvider.ShellProductName, StringComparison.Ordinal))
				that = value.ToString();
            else if (string.Equals(propertyName, VsGalleryLinkSettingsProvider.GalleryLink, StringComparison.Ordinal))
				shellGalleryLink = value.ToString();
            else if (string.Equals(propertyName, VsGalleryLinkSettingsProvider.AllowCloseButton, StringComparison.Ordinal))
				allowClose = (bool)value;
            else if (string.Equals(propertyName, VsGalleryLinkSettingsProvider.CloseAfterLinkClicked, StringComparison.Ordinal))
                closeAfterLinkCliked = (bool)value;
            else
                throw new NotSupportedException(string.Format("The property {0} is not supported.", propertyName));
		}

		#endregion Method group «SetProperty»

		#region Method group «IsShown»

        /// <summary>
        /// value that indicates whether the panel is shown; a change raises StartShow
        /// </summary>
		public bool IsShown
		{
            get { return isShown; }
            set
            {
                // Setting the current value again raises no event.
                if (value != this.isShown)
                {
                    this.isShown = value;
                    if (StartShow != null)
                        StartShow(this, EventArgs.Empty);
                }
            }
        }

        #endregion Method group «IsShown»
        #region Method group «<event handlers>»

        public event EventHandler StartShow;

        #endregion Method group «<event handlers>»     

		public void OnCloseClick()
		{
			// Without allowClose the click does nothing; otherwise the next-show date is saved
			// before the panel hides.
			if (allowClose)
            {
				SaveSettings();
				IsShown = false;
			}
		}

		public void OnLinkClicked()
		{
            // The link always opens; the panel is hidden and postponed only when
            // closeAfterLinkCliked is set.
            MiscUtils.OpenLinkNewWindow(shellGalleryLink);

			if (closeAfterLinkCliked)
            {
				SaveSettings();
				IsShown = false;
			}
        }

		private static void SaveSettings()
		{
			Random rnd = new Random();
            // Next(14) gives 0 to 13, so the shift is 14 to 27 days; a draw of 5 puts the date 19
            // days from today.
            int shift = 14 + rnd.Next(14);            
			DateTime dt = DateTime.Now.Date.AddDays(shift);

			// Nothing is stored when the group can't be opened for editing.
			IOptionGroup options = ServiceManager.Options.StartEditGroup("Shell");
			if (options != null)
			{
				options.SetValue("DateToShowVsGalleryLink", dt);
				ServiceManager.Options.FinishEditGroup("Shell", true);
			}
        }

		public static bool ShowGalleyLinkForCurrentComponents()
		{
            // False when the command isn't registered or no date is stored; true once today
            // reaches the stored date.
            if (ServiceManager.Commands.FindCommand("OpenVisualStudioGalleyLink", "Standard") == null)
                return false;            

            var value = ServiceManager.Options.GetValue("Shell", "DateToShowVsGalleryLink");
			if (value is DateTime)
            {
                if(DateTime.Now.Date < (DateTime)value)
                    return false;
                return true; 
			}
			return false;
        }
    }
}
