using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using Devart.Shell.Controls.Finder.Props;
using Devart.Shell.Options;

namespace Devart.Shell {
	/// <summary>
	/// Класс хранит необходимую информацию о зарегистрированной группе опций
	/// и их текущем состоянии.
	/// </summary>
	internal sealed class OptionGroupHolder {

		/// <summary>
		/// Holds one registered option group: the live values, the copy being edited, and how many
		/// editors share that copy.
		/// </summary>
		public OptionGroupHolder(Guid moduleId, string id) {
			this.ModuleId = moduleId;
			this.Id = id;
			this.OptionGroup = null;
			this.EditableGroup = null;
			this.EditableGroupRefCount = 0;
			this.LoadingFailed = false;
		}

		/// <summary>
		/// Уникальный идентификатор модуля, с которым ассоцирирована группа опций.
		/// </summary>
		public Guid ModuleId;
		/// <summary>
		/// Уникальный идентификатор группы опций.
		/// </summary>
		public string Id;
		/// <summary>
		/// Текущие значения опций, которые предоставляет построитель запросу при
		/// вызове метода <see cref="IOptionService.GetOptionGroup"/>.
		/// </summary>
		public IOptionGroup OptionGroup;
		/// <summary>
		/// Опции, копируемые из <see cref="OptionGroup"/> при вызове метода
		/// <see cref="IOptionService.StartEditGroup"/>.
		/// </summary>
		public IOptionGroup EditableGroup;
		/// <summary>
		/// Счетчик использования <see cref="EditableGroup"/>. При возвращении
		/// счетчика в 0 состояние синхронизируется с <see cref="OptionGroup"/>.
		/// </summary>
		public int EditableGroupRefCount;
		/// <summary>
		/// Признак ошибочной загрузки группы опций. Группа опций загружается
		/// лениво - в момент первого запроса <see cref="IOptionService.GetOptionGroup"/>.
		/// Если в процессе загрузки возникает исключение, то с этого момента
		/// считается, что группа опций не поддерживается.
		/// </summary>
		public bool LoadingFailed;
		/// <summary>
		/// Был ли изменен контент списка опций.
		/// </summary>
		public bool ApplyChanges;
	}

	internal abstract class OptionServiceBase : IOptionService, IService {
		private IdeType ideType;

		protected abstract void LoadGroups();

		protected abstract void SaveGroup(OptionGroupHolder holder);

		private Dictionary<string, OptionGroupHolder> optionGroups =
			new Dictionary<string, OptionGroupHolder>(32, StringComparer.OrdinalIgnoreCase);

		public OptionServiceBase() {
			// Groups are registered before the IDE type is read, so LoadGroups cannot depend on
			// ideType.
			this.LoadGroups();
			this.ideType = ServiceManager.Shell.IdeType;
		}

		protected virtual void LoadGroup(OptionGroupHolder holder) {
			// The base loading just resets the group to its defaults; derived classes read stored
			// values.
			if (holder.OptionGroup != null)
				holder.OptionGroup.SetDefaults();
		}

		protected void RegisterOptionGroup(Guid moduleId, string id) {
			if (optionGroups.ContainsKey(id))
				throw new InvalidOperationException(
					String.Format(CultureInfo.CurrentCulture, "Option group \"{0}\" already registered.", id));
			// Group ids are unique. Registering an id a second time throws instead of replacing
			// the holder.
			optionGroups[id] = new OptionGroupHolder(moduleId, id);
		}

		protected OptionGroupHolder GetOptionGroupHolder(string groupId) {
			OptionGroupHolder result = null;
			if (!optionGroups.TryGetValue(groupId, out result))
				return null;
			return result;
		}

		/// <summary>
		/// Вызывается при необходимости сохранить состояние настроек.
		/// </summary>
		protected void Save() {
			// Производим сохранение для каждой группы опций
			foreach (OptionGroupHolder holder in optionGroups.Values)
				SaveGroup(holder);
		}

		/// <summary>
		/// Событие, возникает при изменении опции.
		/// </summary>
		public event EventHandler<OptionsChangedEventArgs> OptionsChanged;

		protected void OnOptionsChanged(string groupId, IOptionGroup optionGroup) {
			if (OptionsChanged != null)
				OptionsChanged(this, new OptionsChangedEventArgs(groupId, optionGroup));
		}

		virtual public bool EditOptions(object owner,
			string navigateTo, IOptionGroup optionGroup, bool showIconInForm) {
			return false;
		}

		public bool EditOptions(string navigateTo, IOptionGroup optionGroup, bool showIconInForm) {
			return EditOptions(null, navigateTo, optionGroup, showIconInForm);
		}

		public bool EditOptions(string navigateTo, bool showIconInForm) {
			return EditOptions(null, navigateTo, null, showIconInForm);
		}

		public bool EditOptions(string navigateTo) {
			return EditOptions(null, navigateTo, null, false);
		}

		public object GetDefaultValue(string groupId, string optionName) {
			IOptionGroup optionGroup = GetOptionGroup(groupId);
			if (optionGroup == null)
				throw new InvalidOperationException(
					String.Format(CultureInfo.CurrentCulture,
						"Unknown option group \"{0}\".", groupId));
			return optionGroup.GetDefaultValue(optionName);
		}

		public object GetValue(string groupId, string optionName) {
			IOptionGroup optionGroup = GetOptionGroup(groupId);
			if (optionGroup == null)
				throw new InvalidOperationException(
					String.Format(CultureInfo.CurrentCulture,
						"Unknown option group \"{0}\".", groupId));
			return optionGroup.GetValue(optionName);
		}

		public bool IsOptionGroupSupported(string groupName) {
			OptionGroupHolder holder;
			return optionGroups.TryGetValue(groupName, out holder) &&
				GetOptionGroup(groupName) != null;
		}

		public void SetValue(string groupId, string optionName, object value) {
			IOptionGroup optionGroup = GetOptionGroup(groupId);
			if (optionGroup == null)
				throw new InvalidOperationException(
					String.Format(CultureInfo.CurrentCulture,
						"Unknown option group \"{0}\".", groupId));
			optionGroup.SetValue(optionName, value);
			OnOptionsChanged(groupId, optionGroup);
		}

		public IOptionGroup GetOptionGroup(string groupId) {
			OptionGroupHolder holder;
			optionGroups.TryGetValue(groupId, out holder);
			if (holder == null)
				return null;
			// A group is created on first request only. A failed or missing provider marks the
			// group permanently unsupported, so the module is not loaded again for it.
			if (holder.OptionGroup == null && !holder.LoadingFailed) {
				IOptionProvider provider = ServiceManager.Modules.LoadModule(holder.ModuleId) as IOptionProvider;
				if (provider != null) {
					try {
						holder.OptionGroup = provider.CreateOptionGroup(groupId);
					}
					catch (Exception e) {
						// An exception from the provider is handled and leaves OptionGroup null,
						// which then sets LoadingFailed.
						ServiceManager.HandleException(provider, e);
					}
				}
				if (holder.OptionGroup == null)
					holder.LoadingFailed = true;
				else
					LoadGroup(holder);
			}
			return holder.OptionGroup;
		}

		public IOptionGroup StartEditGroup(string groupId) {
			if (GetOptionGroup(groupId) == null)
				return null;
			OptionGroupHolder holder = optionGroups[groupId];
			// Only the first editor clones the live group. Nested editors get the same copy until
			// the last one finishes.
			if (holder.EditableGroupRefCount++ == 0) {
				holder.EditableGroup = (IOptionGroup)holder.OptionGroup.Clone();
				holder.ApplyChanges = false;
			}
			return holder.EditableGroup;
		}

		public bool FinishEditGroup(string groupId, bool applyChanges) {
			OptionGroupHolder holder;
			optionGroups.TryGetValue(groupId, out holder);
			if (holder == null)
				throw new ArgumentException("Invalid option group ID", "groupId");
			// A single editor that asks to apply is enough: the changes are applied when the count
			// reaches zero, even if other editors cancel.
			holder.ApplyChanges |= applyChanges;
			// The guard stops an extra finish call from making the count negative.
			if (holder.EditableGroupRefCount > 0 && --holder.EditableGroupRefCount == 0) {
				if (holder.ApplyChanges) {
					// Changes are copied into the live group first, then listeners are told and
					// the group is saved.
					holder.EditableGroup.CopyTo(holder.OptionGroup);
					OnOptionsChanged(groupId, holder.OptionGroup);
					SaveGroup(holder);
				}
				holder.EditableGroup = null;
				holder.ApplyChanges = false;
			}
			return holder.EditableGroupRefCount == 0;
		}

		public void Unload() {
			// In Visual Studio the settings are not saved when the service unloads.
			if (ideType != IdeType.VisualStudio) {
				Save();
			}
		}

	}

}
