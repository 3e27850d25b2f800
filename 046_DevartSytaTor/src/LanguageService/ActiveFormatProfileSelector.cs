/*
 * Builds and handles a list command that shows the format profiles and lets the user pick the
 * active one or open the profile options page. Update rebuilds the items only while the static
 * _needUpdate flag is set. The flag is cleared after a rebuild and set again by the group's change
 * events or after the options page is opened. Invoke applies a selection through a start/finish
 * edit pair on the same option group.
 */
namespace Devart.SytaTor.LanguageService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    using Devart.SytaTor.Utils.Profiles;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell;

    #region ActiveFormatProfileSelector

    public static class ActiveFormatProfileSelector
    {
		/// <summary>
		/// Starts true so the first Update fills the menu; every path that may change the profile
		/// list or the active profile sets it again.
		/// </summary>
		static bool _needUpdate = true;
		/// <summary>
		/// Fetched lazily on the first Update, which also subscribes the change handlers; the null
		/// check keeps them from being attached twice.
		/// </summary>
		static ProfileOptionGroup _options = null;

		public static void Update(ICommand command, ref CommandStatus status, object instance)
		{
			// Status and visibility are set before the early return so the command stays enabled
			// even when the existing items are reused.
			status = CommandStatus.SupportedEnabled;
			command.Visible = true;
			if (!_needUpdate)
			{
				return;
			}

			if (_options == null)
			{
				_options = (ProfileOptionGroup)ServiceManager.Options.GetOptionGroup("FormatProfiles");

				_options.ActiveProfileChanged += new EventHandler<ActiveProfileChangedEventArgs>(_options_ActiveProfileChanged);
				ServiceManager.Options.OptionsChanged += new EventHandler<OptionsChangedEventArgs>(Options_OptionsChanged);
			}

			IListCommand menu = (IListCommand)command;
			menu.Clear();
			List<OptionProfile> builtInProfiles = new List<OptionProfile>();
			List<OptionProfile> userProfiles = new List<OptionProfile>();
			foreach (OptionProfile profile in _options)
			{
				// A null status marks a user profile not yet read from its file; it is loaded
				// here, and a failed load drops it from the menu.
				if (profile.Status == null)
				{
					if (!profile.Load().IsOK)
						continue;
				}

				if (!profile.Status.IsOK)
					continue;

				if (profile.Kind == ProfileKind.BuiltIn)
					builtInProfiles.Add(profile);
				else
					userProfiles.Add(profile);
			}

			builtInProfiles.Sort(delegate(OptionProfile profile1, OptionProfile profile2) { return profile1.ProfileName.CompareTo(profile2.ProfileName); });
			userProfiles.Sort(delegate(OptionProfile profile1, OptionProfile profile2) { return profile1.ProfileName.CompareTo(profile2.ProfileName); });

			// nIndex is the position of the next item, so SelectedIndex lines up with the item
			// just added; with two user profiles they take 0 and 1, the separator 2 and the first
			// built-in 3.
			int nIndex = 0;
			// Add user profiles first
			if (userProfiles.Count > 0)
			{
				userProfiles.ForEach(delegate(OptionProfile profile)
				{
					menu.AddItem(profile.ProfileName, -1);

					if (profile == _options.ActiveProfile)
					{
						menu.SelectedIndex = nIndex;
					}
					++nIndex;
				});

				// Separator
				menu.AddItem("MenuItemSeparator", -1);
				// The separator is an item too, so it must advance the index or every built-in
				// selection would be off by one.
				++nIndex;
			}

			// Add built-in profiles
			builtInProfiles.ForEach(delegate(OptionProfile profile)
			{
				menu.AddItem(profile.ProfileName, -1);

				if (profile == _options.ActiveProfile)
				{
					menu.SelectedIndex = nIndex;
				}
				++nIndex;
			});

			// Add edit options menu
			menu.AddItem("MenuItemSeparator", -1);
			menu.AddItem(ZalbeLiaSR.EditFormatProfiles, -1);
			menu.FillItems = true;

			_needUpdate = false;
        }

        public static void Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            IListCommandItem item = (IListCommandItem)instance;
            if (item == null)
                return;

            // Edit format profiles
            if (item.Text == ZalbeLiaSR.EditFormatProfiles)
            {
                // Open the formatting profile options page
                string sPath = System.IO.Path.Combine("Formatting", "PageFormattingProfile");
                // Without the ZalbeLiaAddin feature the page sits under TextEditor, giving
                // TextEditor\Formatting\PageFormattingProfile.
                if (!ServiceManager.Features.IsAvailable("ZalbeLiaAddin"))
                {
                    sPath = System.IO.Path.Combine("TextEditor", sPath);
                }
                ServiceManager.Options.EditOptions(sPath);
                // The options page may add, rename or remove profiles, so the menu is rebuilt on
                // the next Update.
                _needUpdate = true;
                return;
            }

            // Set current profile
            ProfileOptionGroup profiles = (ProfileOptionGroup)ServiceManager.Options.StartEditGroup("FormatProfiles");
            // Matches by display text, so with duplicate names the first profile in group order
            // wins.
            OptionProfile selectedProfile = profiles.FirstOrDefault(delegate(OptionProfile f) { return f.ProfileName == item.Text; });
            if (selectedProfile != null)
            {
                profiles.ActiveProfile = selectedProfile;
                // Each StartEditGroup is paired with a FinishEditGroup; true commits the new
                // active profile, while false below discards the edit when no profile matched.
                ServiceManager.Options.FinishEditGroup("FormatProfiles", true);
            }
            else
            {
                ServiceManager.Options.FinishEditGroup("FormatProfiles", false);
            }
        }

		static void _options_ActiveProfileChanged(object sender, ActiveProfileChangedEventArgs e)
		{
			_needUpdate = true;
		}

		static void Options_OptionsChanged(object sender, OptionsChangedEventArgs e)
		{
			// Casting to object compares references, so only changes to the cached group flag a
			// rebuild; |= keeps a rebuild that is already pending.
			_needUpdate |= (object)e.OptionGroup == (object)_options;
		}
	}
    #endregion
}
