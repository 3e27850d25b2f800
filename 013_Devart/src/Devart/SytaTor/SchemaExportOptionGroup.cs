using System;
using System.ComponentModel;
using Devart.SytaTor.DbObjects;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;


namespace Devart.SytaTor
{
    /// <summary>
    /// Represent a group of options for Schema Export.
    /// </summary>
    public abstract class SchemaExportOptionGroup : OptionGroup
    {
        readonly IIocContainer container;

        protected SchemaExportOptionGroup(IIocContainer container)
        {
            this.container = container;
            // SetDefaults runs from the base constructor path of this abstract type, so a derived
            // override runs before the derived constructor body; derived defaults must not depend
            // on fields the derived constructor sets.
            SetDefaults();
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether to include dml triggers in the resulting information.
        /// </summary>
        [Persistent]
        [StringResource(typeof(SR), nameof(SR.SchemaExport_ScriptDMLTriggers))]
        [Category("Tables")]
        [FullDescription(typeof(SR), nameof(SR.SchemaExport_ScriptDMLTriggersDescription))]
        [DefaultValue(true)]
        public virtual bool IncludeDMLTriggers { get; set; }

        /// <summary>
        /// Returns a value of the option with the specified name.
        /// </summary>
        /// <param name="optionName">String that specifies the name of the option.</param>
        /// <returns>An object that is the value of the option.</returns>
        public override object GetValue(string optionName)
        {
            // "ScriptDMLTriggers" is the older alias of IncludeDMLTriggers; get, set and support
            // checks must accept the same two names or a saved value under one name becomes
            // unreadable under the other.
            if (optionName == nameof(IncludeDMLTriggers) || optionName == "ScriptDMLTriggers")
                return IncludeDMLTriggers;

            return base.GetValue(optionName);
        }

        /// <summary>
        /// Sets the value to the option with the specified name.
        /// </summary>
        /// <param name="optionName">String that specifies the name of the option.</param>
        /// <param name="value">The value to set to the option.</param>
        public override void SetValue(string optionName, object value)
        {
            if (optionName == "ScriptDMLTriggers" || optionName == nameof(IncludeDMLTriggers))
            {
                // The cast throws InvalidCastException for null or a non-bool value, so callers
                // must pass a boxed bool.
                IncludeDMLTriggers = (bool)value;
                return;
            }

            base.SetValue(optionName, value);
        }

        /// <summary>
        /// Returns true if the option with the specified name is found; otherwise, returns false.
        /// </summary>
        /// <param name="optionName">String that specifies the name of the option to find.</param>
        /// <returns>true if the option with the specified name is found; otherwise, false.</returns>
        public override bool IsOptionSupported(string optionName)
        {
            // Both names report as supported here even if the base group does not know them.
            return optionName == "ScriptDMLTriggers" ||
                optionName == nameof(IncludeDMLTriggers) ||
                base.IsOptionSupported(optionName);
        }

        /// <summary>
        /// Creates schema comparison options resolved from the comparison service container.
        /// </summary>
        public virtual ISchemaComparisonOptions CreateComparisonOptions()
        {
            // Comparison options come from the comparison service's own container, not from the
            // application container, so each call yields whatever that container resolves.
            var service = container.Resolve<IComparisonService>();
            return service.Container.Resolve<ISchemaComparisonOptions>();
        }
    }
}
