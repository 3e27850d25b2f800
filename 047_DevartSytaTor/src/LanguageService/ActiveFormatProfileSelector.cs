/*
 * Drives a list command that shows format profiles and switches the active one. Update enables the
 * command and installs LoadList as its loader. LoadList builds the items from the "FormatProfiles"
 * option group, which is read once in the static constructor. Invoke handles a chosen item in one
 * of two ways: it opens the profile options page, or it makes the named profile active inside an
 * edit session of the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Devart.SytaTor.Utils.Profiles;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor.LanguageService
{
    public static class ActiveFormatProfileSelector
    {
        /// <summary>
        /// Fetched once in the static constructor, so LoadList always reads this same group object.
        /// Invoke gets its group separately through StartEditGroup.
        /// </summary>
        static readonly ProfileOptionGroup optionGroup;
        static ActiveFormatProfileSelector()
        {
            optionGroup = (ProfileOptionGroup)ServiceManager.Options.GetOptionGroup("FormatProfiles");
        }

        public static void Update(ICommand command, ref CommandStatus status, object instance)
        {
            IListCommand list = command as IListCommand;

            // Commands that are not list commands are left as they are, and status keeps its
            // incoming value.
            if (list == null)
                return;

            status = CommandStatus.Enabled;
            command.Visible = true;
            list.LoadAction = LoadList;
        }

        private static void LoadList(IListCommandLoadParams list)
        {
            ListCommandImageItem selectedItem = null;

            List<ListCommandImageItem> items = new List<ListCommandImageItem>();

            List<OptionProfile> builtInProfiles = new List<OptionProfile>();
            List<OptionProfile> userProfiles = new List<OptionProfile>();

            // Orders profiles by name with string.CompareTo, which is culture-sensitive.
            Comparison<OptionProfile> compareProfileNames = delegate(OptionProfile first, OptionProfile second)
            {
                return first.ProfileName.CompareTo(second.ProfileName);
            };


            Action<OptionProfile> action = delegate(OptionProfile x)
            {
                ListCommandImageItem item = new ListCommandImageItem() { Text = x.ProfileName };
                items.Add(item);
                // The item is marked as selected only if its profile is the group's active one. If
                // the active profile is not listed, selectedItem stays null.
                if (x == optionGroup.ActiveProfile)
                    selectedItem = item;
            };

            foreach (OptionProfile profile in optionGroup)
            {
                // Profiles with no status are loaded first and skipped if loading fails. Any
                // profile whose status is not OK is left out of the list.
                if (profile.Status == null)
                {
                    if (!profile.Load().IsOK)
                        continue;
                }

                if (profile.Status.IsOK)
                {
                    if (profile.Kind == ProfileKind.BuiltIn)
                    {
                        builtInProfiles.Add(profile);
                    }
                    else
                    {
                        userProfiles.Add(profile);
                    }
                }
            }
            builtInProfiles.Sort(compareProfileNames);
            userProfiles.Sort(compareProfileNames);

            // The final order is user profiles by name, then built-in profiles by name, then the
            // edit entry. A separator follows each group, but the user group and its separator
            // appear only when user profiles exist.
            if (userProfiles.Count > 0)
            {
                userProfiles.ForEach(action);
                items.Add(new ListCommandImageItem() { Text = "MenuItemSeparator" });
            }

            builtInProfiles.ForEach(action);
            // Separators are plain items whose text is "MenuItemSeparator".
            items.Add(new ListCommandImageItem() { Text = "MenuItemSeparator" });
            items.Add(new ListCommandImageItem() { Text = ZalbeLiaSR.EditFormatProfiles });

            list.Items = items;
            list.SelectedItem = selectedItem;
        }

        public static void Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // instance is cast directly, so an object that is not a list item throws
            // InvalidCastException; only null returns quietly.
            IListCommandImageItem item = (IListCommandImageItem)instance;

            if (item == null)
                return;

            string path;

            string text = item.Text;
            if (item.Text == ZalbeLiaSR.EditFormatProfiles)
            {
                // Opens "Formatting\PageFormattingProfile", with "TextEditor" prepended when the
                // ZalbeLiaAddin feature is unavailable.
                path = Path.Combine("Formatting", "PageFormattingProfile");
                if (!ServiceManager.Features.IsAvailable("ZalbeLiaAddin"))
                {
                    path = Path.Combine("TextEditor", path);
                }
                ServiceManager.Options.EditOptions(path);
                return;
            }

            // Each StartEditGroup is closed by FinishEditGroup on both branches. The flag is true
            // only when ActiveProfile was changed.
            ProfileOptionGroup group = (ProfileOptionGroup)ServiceManager.Options.StartEditGroup("FormatProfiles");

            // If several profiles share the item's text, the first one in the group wins.
            OptionProfile profile = group.FirstOrDefault(f => f.ProfileName == item.Text);


            if (profile != null)
            {
                group.ActiveProfile = profile;
                ServiceManager.Options.FinishEditGroup("FormatProfiles", true);
            }
            else
                ServiceManager.Options.FinishEditGroup("FormatProfiles", false);

        }
    }
}
