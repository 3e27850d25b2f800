namespace Devart.Shell.Vs
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;

	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;

	using Devart.Shell;


	/// <summary>Base class of the option service that keeps option groups.</summary>
	internal abstract class ConfigManager : IOptionService
	{
		/// <summary>Loads all option groups from the significant source. It can be
		/// external file, registry etc.</summary>
		protected abstract void LoadGroups();
		/// <summary>Saves option group to the significant storage. It can be
		/// external file, registry etc.</summary>
		/// <param name="groupHolder">Option group to be saved.</param>
		protected abstract void SaveGroup(OptionGroupHolder groupHolder);

		/// <summary>All option groups loaded from the significant storage.</summary>
		private Dictionary<string, OptionGroupHolder> groups =
			new Dictionary<string, OptionGroupHolder>(32);

		public ConfigManager()
		{
			// LoadGroups runs from the base constructor, so it executes before any derived
			// constructor body; an override cannot rely on fields that a derived constructor sets.
			LoadGroups();
		}

		/// <summary>Initializes all options in specified option group.</summary>
		/// <param name="groupHolder">Option group to be initialized.</param>
		protected virtual void LoadGroup(OptionGroupHolder groupHolder)
		{
			// A holder whose group has not been created yet is skipped; defaults are applied only
			// once a provider has supplied the group.
			if (groupHolder.OptionGroup != null)
				groupHolder.OptionGroup.SetDefaults();
		}
		/// <summary>Registers an option group.</summary>
		/// <param name="moduleId">The module that is owner of an option group.</param>
		/// <param name="groupId">Unique identifier of an option group.</param>
		protected void RegisterGroup(Guid moduleId, string groupId)
		{
			// Group ids are unique across all modules; registering the same id twice, even from
			// another module, throws instead of replacing the holder.
			if (groups.ContainsKey(groupId))
				throw new InvalidOperationException(string.Format(
					CultureInfo.CurrentCulture, "Option group \"{0}\" already registered.", groupId));

			groups[groupId] = new OptionGroupHolder(moduleId, groupId);
		}
		/// <summary>Returns option group identified by <paramref name="groupId"/>.</summary>
		/// <param name="groupId">Identifier of option group to be returned.</param>
		protected OptionGroupHolder GetGroupHolder(string groupId)
		{
			OptionGroupHolder holder = null;
			// Returns null for an unknown id rather than throwing.
			if (!groups.TryGetValue(groupId, out holder))
				return null;
			return holder;
		}
		/// <summary>Saves all loaded option groups.</summary>
		protected void Save()
		{
			// Every registered holder is passed to SaveGroup, including groups that were never
			// created or whose creation failed, so SaveGroup has to cope with a null OptionGroup.
			foreach (OptionGroupHolder holder in groups.Values)
				SaveGroup(holder);
		}
		/// <summary>Notifies listeners that option group values have changed.</summary>
		/// <param name="groupId">Identifier of changed option group.</param>
		/// <param name="group">Changed option group values.</param>
		protected void OnOptionsChanged(string groupId, IOptionGroup group)
		{
			if (OptionsChanged != null)
				OptionsChanged(this, new OptionsChangedEventArgs(groupId, group));
		}
		#region IOptionService Members
		/// <summary>Opens shell options dialog.</summary>
		/// <param name="owner">Window to be the parent of the dialog.</param>
		/// <param name="groupId">Information about options groups, connected with this dialog.</param>
		/// <param name="group">Option group to be edited.</param>
		/// <param name="standalone"><c>true</c> if dialog run standalone, otherwise false.</param>
		/// <returns><c>true</c> if USER clicked ok button.</returns>
		public virtual bool EditOptions(object owner, string groupId, IOptionGroup group, bool standalone)
		{
			// The base service has no dialog and always reports that the user cancelled; the
			// shorter overloads all route here, so a derived class only needs to override this
			// one.
			return false;
		}
		/// <summary>Opens shell options dialog.</summary>
		/// <param name="groupId">Information about options groups, connected with this dialog.</param>
		/// <param name="group">Option group to be edited.</param>
		/// <param name="standalone"><c>true</c> if dialog run standalone, otherwise false.</param>
		/// <returns><c>true</c> if USER clicked ok button.</returns>
		public bool EditOptions(string groupId, IOptionGroup group, bool standalone)
		{
			return EditOptions(null, groupId, group, standalone);
		}
		/// <summary>Opens shell options dialog.</summary>
		/// <param name="groupId">Information about options groups, connected with this dialog.</param>
		/// <param name="standalone"><c>true</c> if dialog run standalone, otherwise false.</param>
		/// <returns><c>true</c> if USER clicked ok button.</returns>
		public bool EditOptions(string groupId, bool standalone)
		{
			return EditOptions(null, groupId, null, standalone);
		}
		/// <summary>Opens shell options dialog.</summary>
		/// <param name="groupId">Information about options groups, connected with this dialog.</param>
		/// <returns><c>true</c> if USER clicked ok button.</returns>
		public bool EditOptions(string groupId)
		{
			return EditOptions(null, groupId, null, false);
		}

		/// <summary>Returns default value for specified option.</summary>
		/// <param name="groupId">Option group ID.</param>
		/// <param name="optionName">Option name.</param>
		/// <returns>Default value for specified option. The caller must know
		/// the actual option type to cast the returned value appropriately.</returns>
		public object GetDefaultValue(string groupId, string optionName)
		{
			// An unknown group and a group whose provider failed to create it both end up here as
			// null, and both throw the same error.
			IOptionGroup optionGroup = GetOptionGroup(groupId);
			if (optionGroup == null)
				throw new InvalidOperationException(
					string.Format(CultureInfo.CurrentCulture, "Unknown option group \"{0}\".", groupId));

			return optionGroup.GetDefaultValue(optionName);
		}
		/// <summary>Returns value for specified option.</summary>
		/// <param name="groupId">Option group ID.</param>
		/// <param name="optionName">Option name.</param>
		/// <returns>Option value. The caller must know the actual option type to
		/// cast the returned value (typically <see cref="Boolean"/>, <see cref="Int64"/>,
		/// <see cref="Double"/>, <see cref="DateTime"/> or <see cref="String"/>)
		/// appropriately.</returns>
		public object GetValue(string groupId, string optionName)
		{
			IOptionGroup optionGroup = GetOptionGroup(groupId);
			if (optionGroup == null)
				throw new InvalidOperationException(
					string.Format(CultureInfo.CurrentCulture, "Unknown option group \"{0}\".", groupId));

			return optionGroup.GetValue(optionName);
		}
		/// <summary>Changes value for specified option.</summary>
		/// <param name="groupId">Option group ID.</param>
		/// <param name="optionName">Option name.</param>
		/// <param name="value">Option value.</param>
		/// <remarks>Value type depends on option type. Typically, it can be
		/// a <see cref="Boolean"/>, <see cref="Int64"/>,	<see cref="Double"/>,
		/// <see cref="DateTime"/> or <see cref="String"/>.</remarks>
		public void SetValue(string groupId, string optionName, object value)
		{
			IOptionGroup group = GetOptionGroup(groupId);
			if (group == null)
				throw new InvalidOperationException(
					string.Format(CultureInfo.CurrentCulture, "Unknown option group \"{0}\".", groupId));

			// Listeners are notified on every SetValue, even when the new value equals the old
			// one; the change is not saved here.
			group.SetValue(optionName, value);
			OnOptionsChanged(groupId, group);
		}
		/// <summary>Returns option group by specified <paramref name="groupId"/>.</summary>
		/// <param name="groupId">Identifier of option group.</param>
		/// <returns>Instance of option group if successfull, otherwise <c>null</c>.</returns>
		public IOptionGroup GetOptionGroup(string groupId)
		{
			// An unregistered id yields a null holder, so the lookup returns null.
			OptionGroupHolder holder = GetGroupHolder(groupId);
			if (holder == null)
				return null;

			// Creation is attempted once: after a failure LoadingFailed stays set, and later calls
			// return null without asking the module again.
			if (holder.OptionGroup == null && !holder.LoadingFailed)
			{
				IOptionProvider provider =
					ServiceManager.Modules.LoadModule(holder.ModuleId) as IOptionProvider;
				if (provider != null)
				{
					try
					{
						holder.OptionGroup = provider.CreateOptionGroup(groupId);
					}
					catch (Exception e)
					{
						// A provider exception is reported and swallowed; the holder is then
						// marked as failed below instead of the error reaching the caller.
						ServiceManager.HandleException(provider, e);
					}
				}
				// Defaults are applied only to a freshly created group, so values set later are
				// not reset by subsequent lookups.
				if (holder.OptionGroup == null)
					holder.LoadingFailed = true;
				else
					LoadGroup(holder);
			}
			return holder.OptionGroup;
		}
		/// <summary>Locks option group so that temporary changes can be
		/// performed without performing actual settings change.</summary>
		public IOptionGroup StartEditGroup(string groupId)
		{
			if (GetOptionGroup(groupId) == null)
				return null;

			OptionGroupHolder holder = groups[groupId];
			// Nested editors share one clone: only the first caller clones the live group and
			// resets ApplyChanges, and later callers get the same copy. For example, two dialogs
			// editing one group both see each other's edits.
			if (holder.EditableGroupRefCount++ == 0)
			{
				// The group must implement ICloneable, otherwise this cast throws
				// InvalidCastException.
				holder.EditableGroup = (IOptionGroup)((ICloneable)holder.OptionGroup).Clone();
				holder.ApplyChanges = false;
			}

			return holder.EditableGroup;
		}
		/// <summary>Unlocks option group and specifies whether temporary changes
		/// should be applied or discarded.</summary>
		/// <param name="groupId">Identifier of option group.</param>
		/// <param name="applyChanges"><c>true</c> if changes should be applied,
		/// <c>false</c> otherwise.</param>
		/// <returns><c>true</c> if option group changes are actually applied. <c>false</c> if
		/// option changes are just dismissed because there is other editor holding the same
		/// option group or if changes are to be discarded.</returns>
		public bool FinishEditGroup(string groupId, bool applyChanges)
		{
			OptionGroupHolder holder = GetGroupHolder(groupId);
			if (holder == null)
				throw new ArgumentException("Invalid option group ID", "groupId");

			// Any editor that asks to apply wins: the flag is ORed in and kept until the last
			// editor finishes, even if that last editor discards.
			holder.ApplyChanges |= applyChanges;

			// The count never goes below zero; an extra Finish without a matching Start changes
			// nothing, and with no edit open it still returns true.
			if (holder.EditableGroupRefCount > 0 && --holder.EditableGroupRefCount == 0)
			{
				if (holder.ApplyChanges)
				{
					// Edits reach the live group, listeners and storage only when the last editor
					// closes, in that order, so listeners see the new values before they are
					// saved.
					holder.EditableGroup.CopyTo(holder.OptionGroup);
					OnOptionsChanged(holder.Id, holder.OptionGroup);
					SaveGroup(holder);
				}
				holder.EditableGroup = null;
				holder.ApplyChanges = false;
			}

			// Returns true whenever no editor is left open, which also includes the case where the
			// changes were discarded.
			return (holder.EditableGroupRefCount == 0);
		}
		/// <summary>Invoked when there is an action that leads to config value change.</summary>
		/// <remarks><para>The assigned callback function prototype must look like this:
		/// void OptionsChanged(Object sender, OptionsChangedEventArgs e),
		/// where sender is mainly IOptionService object.</para></remarks>
		public event EventHandler<OptionsChangedEventArgs> OptionsChanged;
		#endregion
		#region IService Members
		/// <summary>Called by the service manager to unload the service.</summary>
		public void Unload()
		{
			// Unloading saves every group, so edits made through SetValue persist only at this
			// point.
			Save();
		}
		#endregion
	}
}
