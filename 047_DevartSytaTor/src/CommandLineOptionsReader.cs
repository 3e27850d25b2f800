/*
 * Maps command-line switches onto properties of an option group. Callers first register each
 * switch with RegisterOption, giving the target property, a parser for its text value and an
 * optional short alias. ReadOptions then resolves each attribute of a parsed command-line option
 * to its registered switch, parses the value and writes it to the option group with SetValue.
 * GetOptionsDescription builds help text from the registered switches and from display texts
 * supplied by the option group's controller or its option metadata.
 */
using Devart.Shell.Common.OptionGroup;
using System.Collections.Generic;
using System.Linq;
using System;
using Devart.Shell.Core.CommandLine;
using Devart.Shell;
using System.Text;

namespace Devart.SytaTor
{
    public class CommandLineOptionsReader
    {
        private IOptionGroup options;
        private IOptionGroupController controller;
        private OptionGroupInfo optionsInfo;
        /// <summary>
        /// Short alias to full switch name, compared case-insensitively.
        /// </summary>
        private Dictionary<string, string> shortKeys = new Dictionary<string,string>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Full switch name to short alias, kept sorted by name and read only when building help
        /// text.
        /// </summary>
        private SortedList<string, string> keys = new SortedList<string, string>(StringComparer.InvariantCultureIgnoreCase);
        private Dictionary<string, OptionInfo> optionInfos = new Dictionary<string, OptionInfo>();
        
        class Data
        {
            public string Property { get; set; }
            public Func<string, object> ValueReader { get; set; }
        }
        /// <summary>
        /// Full switch name to the target property and value parser, compared case-insensitively.
        /// </summary>
        private Dictionary<string, Data> readersDataMap = new Dictionary<string, Data>(StringComparer.InvariantCultureIgnoreCase);
        
        public CommandLineOptionsReader(IOptionGroup options)
		{
            this.options = options;
            this.optionsInfo = OptionGroupInfo.FromType(options.GetType());
            // A controller declared in the metadata comes first; otherwise the option group itself
            // is used if it implements the controller interface, and null if it does not.
            this.controller = optionsInfo.Controller ?? options as IOptionGroupController;

            foreach (var optionInfo in optionsInfo.Options)
            {
                optionInfos[optionInfo.Id] = optionInfo;
            }
        }
        public static object BoolReader(string optionValue)
        {
            // After lowercasing, only values in the on or off sets are accepted. Anything else
            // throws FormatException, which ReadOptions turns into a CommandLineException.
            optionValue = optionValue.ToLowerInvariant();

            if (BaseCommandLineProvider.OnParametersTypes.Contains(optionValue))
            {
                return true;
            }

            if (BaseCommandLineProvider.OffParametersTypes.Contains(optionValue))
            {
                return false;
            }
            
            throw new FormatException();
        }

        public void RegisterOption(string keyName, string optionName, Func<string, object> valueReader, string shortKeyName = null)
        {
            if(!string.IsNullOrEmpty(shortKeyName))
            {
                // Dictionary.Add throws on a duplicate alias or switch name, so each alias and
                // each switch can be registered only once.
                shortKeys.Add(shortKeyName, keyName);
                keys.Add(keyName, shortKeyName);
            }
            readersDataMap.Add(keyName, new Data { Property = optionName, ValueReader = valueReader });
        }

        public void ReadOptions(ICommandLineOption option)
        {
            
            foreach (var realOption in option.Attributes)
            {
                string attributeName;
                // An attribute written with its alias is translated to the full switch name;
                // otherwise its own name is looked up.
                if (!shortKeys.TryGetValue(realOption.Name, out attributeName))
                {
                    attributeName = realOption.Name;
                }
                Data data;
                if (!readersDataMap.TryGetValue(attributeName, out data))
                {
                    throw new CommandLineUsageException(string.Format(Devart.Shell.ErrorsRes.CmdLineUnknownSwitch, realOption.Name));
                }

                object value = null;
                try
                {
                    value = data.ValueReader(realOption.Value);
                }
                catch
                {
                    // Any parser failure is reported as an invalid value with code 15, quoting the
                    // value and the switch exactly as typed.
                    throw new CommandLineException(15, string.Format(Devart.Shell.ErrorsRes.InvalidParameterValue, realOption.Value, realOption.Name));
                }

                this.options.SetValue(data.Property, value);
            }
        }

        public string GetOptionsDescription()
        {
            var buffer = new StringBuilder();
            // Only switches registered with a short alias are in keys, so only those are listed. A
            // blank line follows each entry that has a description.
            foreach (var kvp in keys)
            {
                buffer.Append(kvp.Key);
                if (!string.IsNullOrEmpty(kvp.Value))
                {
                    buffer.Append(", ").Append(kvp.Value);
                }
                string description = GetOptionDescription(readersDataMap[kvp.Key].Property);
                if (!string.IsNullOrEmpty(description))
                {
                    buffer.Append(": ").AppendLine(description).AppendLine();
                }
            }

            return buffer.ToString();
        }

        string GetOptionDescription(string prop)
        {
            var description = controller?.GetDisplayText(null, this.options, prop);
            if (string.IsNullOrEmpty(description))
            {
                // Falls back to the metadata display text when there is no controller or it
                // returns nothing. optionInfos is keyed by option Id, so prop must match a
                // declared Id.
                description = optionInfos[prop].DisplayText;
            }

            return description;
        }
    }
}
