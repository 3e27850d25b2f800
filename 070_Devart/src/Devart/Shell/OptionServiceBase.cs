/*
 * Keeps a name-keyed registry of option groups and creates each group object on first access; a
 * failed creation is remembered so it is not retried. Value reads and writes go through
 * GetOptionGroup, which returns null for unknown or failed groups, and the accessors turn that
 * null into InvalidOperationException. Editing is reference-counted: StartEditGroup gives every
 * caller the same clone, and the last FinishEditGroup copies it back, raises OptionsChanged and
 * saves if any caller asked to apply. Subclasses supply LoadGroups and SaveGroup. Load must run
 * before Unload, which saves all groups except in hosted and command-line IDE modes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
    internal abstract class OptionServiceBase : IOptionService
    {
        /// <summary>
        /// Captured in Load and read by Unload to decide whether to persist anything.
        /// </summary>
        private IdeType ideType;
        private EventHandler<OptionsChangedEventArgs> optionsChanged;
        /// <summary>
        /// Holders keyed by registration name; because RegisterGroup rejects a repeated name, each
        /// name maps to exactly one holder.
        /// </summary>
        private Dictionary<string, OptionGroupHolder> groups = new Dictionary<string, OptionGroupHolder>(32);
        protected abstract void LoadGroups();
        protected abstract void SaveGroup(OptionGroupHolder o);

        public OptionServiceBase()
        {
        }

        /// <summary>
        /// Runs only right after GetOptionGroup has created the group object; the base version
        /// resets it to defaults, and overrides replace this step.
        /// </summary>
        protected virtual void LoadGroup(OptionGroupHolder holder)
        {
            if (holder.OptionGroup != null)
                holder.OptionGroup.SetDefaults();
        }

        /// <summary>
        /// Records only the type name and container id; the group object itself is not built until
        /// GetOptionGroup first asks for it.
        /// </summary>
        protected void RegisterGroup(string name, string optionType, Guid containerId)
        {
            if (this.groups.ContainsKey(name))
                throw new InvalidOperationException(string.Format((IFormatProvider) CultureInfo.CurrentCulture, "Option group \"{0}\" already registered.", new object[1]
                {
          (object) name
                }));
            this.groups[name] = new OptionGroupHolder(name, optionType, containerId);
        }

        protected OptionGroupHolder FindGroupHolder(string name)
        {
            OptionGroupHolder optionGroupHolder = (OptionGroupHolder)null;
            if (!this.groups.TryGetValue(name, out optionGroupHolder))
                return (OptionGroupHolder)null;
            return optionGroupHolder;
        }

        /// <summary>
        /// Passes every registered holder to SaveGroup, including holders whose group was never
        /// created or failed to load.
        /// </summary>
        protected void Save()
        {
            foreach (OptionGroupHolder o in this.groups.Values)
                this.SaveGroup(o);
        }

        protected void OnOptionsChanged(string groupName, IOptionGroup group)
        {
            if (this.optionsChanged == null)
                return;
            this.optionsChanged((object)this, new OptionsChangedEventArgs(groupName, group));
        }

        /// <summary>
        /// The shorter overloads all funnel here with a null first argument; this base version
        /// shows nothing and returns false, so a subclass must override it to provide an editor.
        /// </summary>
        public virtual bool EditOptions(object a, string b, IOptionGroup c, bool e)
        {
            return false;
        }

        public bool EditOptions(string a, IOptionGroup b, bool c)
        {
            return this.EditOptions((object)null, a, b, c);
        }

        public bool EditOptions(string a, bool b)
        {
            return this.EditOptions((object)null, a, (IOptionGroup)null, b);
        }

        public bool EditOptions(string a)
        {
            return this.EditOptions((object)null, a, (IOptionGroup)null, false);
        }

        /// <summary>
        /// Throws both for an unregistered name and for a group whose creation failed, because
        /// GetOptionGroup returns null in both cases.
        /// </summary>
        public object GetDefaultValue(string a, string b)
        {
            IOptionGroup optionGroup = this.GetOptionGroup(a);
            if (optionGroup == null)
                throw new InvalidOperationException(string.Format((IFormatProvider) CultureInfo.CurrentCulture, "Unknown option group \"{0}\".", (object) a));
            return optionGroup.GetDefaultValue(b);
        }

        public object GetValue(string a, string b)
        {
            IOptionGroup optionGroup = this.GetOptionGroup(a);
            if (optionGroup == null)
                throw new InvalidOperationException(string.Format((IFormatProvider) CultureInfo.CurrentCulture, "Unknown option group \"{0}\".", (object) a));
            return optionGroup.GetValue(b);
        }

        /// <summary>
        /// OptionsChanged is raised after each SetValue call that returns, with no comparison
        /// against the previous value here.
        /// </summary>
        public void SetValue(string a, string b, object c)
        {
            IOptionGroup optionGroup = this.GetOptionGroup(a);
            if (optionGroup == null)
                throw new InvalidOperationException(string.Format((IFormatProvider) CultureInfo.CurrentCulture, "Unknown option group \"{0}\".", (object) a));
            optionGroup.SetValue(b, c);
            this.OnOptionsChanged(a, optionGroup);
        }

        public IOptionGroup GetOptionGroup(string a)
        {
            OptionGroupHolder optionGroupHolder = (OptionGroupHolder)null;
            if (!this.groups.TryGetValue(a, out optionGroupHolder))
                return (IOptionGroup)null;
            // A null OptionGroup with LoadingFailed clear means creation has not been tried yet;
            // once creation fails, the flag makes later calls return null without retrying.
            if (optionGroupHolder.OptionGroup == null && !optionGroupHolder.LoadingFailed)
            {
                try
                {
                    // Creation exceptions go to ServiceManager.HandleException and are not
                    // rethrown here. A created object that does not implement IOptionGroup also
                    // ends up null through the as cast and is treated as a failure.
                    optionGroupHolder.OptionGroup = MiscUtils.CreateInstanceWithContainer(optionGroupHolder.OptionType, optionGroupHolder.ContainerId) as IOptionGroup;
                }
                catch (Exception ex)
                {
                    ServiceManager.HandleException((object)this, ex);
                }
                if (optionGroupHolder.OptionGroup == null)
                    optionGroupHolder.LoadingFailed = true;
                else
                    this.LoadGroup(optionGroupHolder);
            }
            return optionGroupHolder.OptionGroup;
        }

        /// <summary>
        /// The first caller clones the live group into EditableGroup; later callers share that
        /// clone and only raise the count, so overlapping editors see each other's edits. The group
        /// type must implement ICloneable, or the cast throws.
        /// </summary>
        public IOptionGroup StartEditGroup(string a)
        {
            if (this.GetOptionGroup(a) == null)
                return (IOptionGroup)null;
            OptionGroupHolder optionGroupHolder1 = this.groups[a];
            int num1 = optionGroupHolder1.EditableGroupRefCount;
            optionGroupHolder1.EditableGroupRefCount = num1 + 1;
            if (num1 == 0)
            {
                OptionGroupHolder optionGroupHolder2 = optionGroupHolder1;
                optionGroupHolder2.EditableGroup = (IOptionGroup)((ICloneable)optionGroupHolder1.OptionGroup).Clone();
                optionGroupHolder2.ApplyChanges = false;
            }
            return optionGroupHolder1.EditableGroup;
        }

        /// <summary>
        /// The apply flag is ORed across callers, so one true among several calls is enough. For
        /// example, two StartEditGroup calls give a count of 2. Finish(true) drops it to 1 and
        /// returns false. Finish(false) then drops it to 0, copies the clone into the live group,
        /// fires OptionsChanged, saves and returns true.
        /// </summary>
        public bool FinishEditGroup(string a, bool b)
        {
            OptionGroupHolder optionGroupHolder;
            if (!this.groups.TryGetValue(a, out optionGroupHolder) || optionGroupHolder == null)
                throw new ArgumentException("Invalid option group ID", "groupId");
            optionGroupHolder.ApplyChanges |= b;
            if (optionGroupHolder.EditableGroupRefCount > 0)
            {
                OptionGroupHolder optionGroupHolder1 = optionGroupHolder;
                int num1 = optionGroupHolder1.EditableGroupRefCount - 1;
                optionGroupHolder1.EditableGroupRefCount = num1;
                if (num1 == 0)
                {
                    if (optionGroupHolder.ApplyChanges)
                    {
                        // The copy happens before the event and the save, so both listeners and
                        // SaveGroup see the edited values.
                        optionGroupHolder.EditableGroup.CopyTo(optionGroupHolder.OptionGroup);
                        this.OnOptionsChanged(optionGroupHolder.Name, optionGroupHolder.OptionGroup);
                        this.SaveGroup(optionGroupHolder);
                    }
                    OptionGroupHolder optionGroupHolder1_1 = optionGroupHolder;
                    // Reset so that the next StartEditGroup makes a fresh clone and starts with
                    // apply off.
                    optionGroupHolder1_1.EditableGroup = (IOptionGroup)null;
                    optionGroupHolder1_1.ApplyChanges = false;
                }
            }
            return optionGroupHolder.EditableGroupRefCount == 0;
        }

        /// <summary>
        /// Uses a compare-exchange retry loop: the combined delegate is stored only if the field
        /// still holds the delegate it was built from. This keeps add and remove calls running at
        /// the same time on other threads from overwriting each other.
        /// </summary>
        public event EventHandler<OptionsChangedEventArgs> OptionsChanged
        {
            add
            {
                EventHandler<OptionsChangedEventArgs> eventHandler1 = this.optionsChanged;
                EventHandler<OptionsChangedEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler1;
                    EventHandler<OptionsChangedEventArgs> eventHandler3 = (EventHandler<OptionsChangedEventArgs>)Delegate.Combine((Delegate)eventHandler2, (Delegate)value);
                    eventHandler1 = System.Threading.Interlocked.CompareExchange<EventHandler<OptionsChangedEventArgs>>(ref this.optionsChanged, eventHandler3, eventHandler2);
                }
                while (eventHandler1 != eventHandler2);
            }
            remove
            {
                EventHandler<OptionsChangedEventArgs> eventHandler1 = this.optionsChanged;
                EventHandler<OptionsChangedEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler1;
                    EventHandler<OptionsChangedEventArgs> eventHandler3 = (EventHandler<OptionsChangedEventArgs>)Delegate.Remove((Delegate)eventHandler2, (Delegate)value);
                    eventHandler1 = System.Threading.Interlocked.CompareExchange<EventHandler<OptionsChangedEventArgs>>(ref this.optionsChanged, eventHandler3, eventHandler2);
                }
                while (eventHandler1 != eventHandler2);
            }
        }

        public void Load()
        {
            this.ideType = ServiceManager.Shell.IdeType;
            this.LoadGroups();
        }

        public void Unload()
        {
            // Hosted and command-line sessions skip saving; every other IDE type writes all
            // groups.
            if (this.ideType == IdeType.Hosted || this.ideType == IdeType.CommandLine)
                return;
            this.Save();
        }
    }
}
