/*
 * Maps command-line switches onto an option group. Callers register each switch name with the
 * option it sets, a parser from text to value and an optional short alias. ReadOptions then
 * resolves every parsed attribute through the alias table and writes the parsed value into the
 * group, turning unknown switches and values that fail to parse into command-line exceptions.
 * GetOptionsDescription builds help text from the same registrations, taking display text from the
 * group's controller or, failing that, from the option metadata read at construction. Switch and
 * alias lookups ignore case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.Shell;
using TaskOption = Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor
{
    public class CommandLineOptionsReader
    {
        private class RegisteredOption
        {
            public string OptionName { get; set; }
            public Func<string, object> ValueReader { get; set; }
        }

        private IOptionGroup m_options;
        private IOptionGroupController m_controller;
        private TaskOption.OptionGroupInfo m_taskOptionGroupInfo;

        /// <summary>
        /// Maps each short alias to its full switch name; only switches registered with an alias
        /// appear here and in m_sortedOptions.
        /// </summary>
        private Dictionary<string, string> m_sortNameMap = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Maps each full switch name to its alias, kept sorted case-insensitively so the help text
        /// lists switches in alphabetical order.
        /// </summary>
        private SortedList<string, string> m_sortedOptions = new SortedList<string, string>(StringComparer.InvariantCultureIgnoreCase);
        private Dictionary<string, RegisteredOption> m_reader = new Dictionary<string, RegisteredOption>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Keyed by option Id with the default case-sensitive comparer, unlike the switch tables.
        /// </summary>
        private Dictionary<string, TaskOption.OptionInfo> m_optionNameInfoMap = new Dictionary<string, TaskOption.OptionInfo>();

        public CommandLineOptionsReader(IOptionGroup options)
        {
            this.m_options = options;
            this.m_taskOptionGroupInfo = TaskOption.OptionGroupInfo.FromType(options.GetType());
            // The controller may be null when the group info names none and the group does not
            // implement IOptionGroupController; GetOptionDisplayText allows for that.
            this.m_controller = this.m_taskOptionGroupInfo.Controller ?? options as IOptionGroupController;
            foreach (TaskOption.OptionInfo item in this.m_taskOptionGroupInfo.Options)
            {
                this.m_optionNameInfoMap[item.Id] = item;
            }
        }

        public static object BoolReader(string optionValue)
        {
            // The lower-cased text is matched against the provider's on and off word lists;
            // anything else throws FormatException, which ReadOptions turns into exit code 15.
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
            // Dictionary.Add throws ArgumentException on a repeated alias or switch name, so each
            // can be registered only once.
            if (!string.IsNullOrEmpty(shortKeyName))
            {
                this.m_sortNameMap.Add(shortKeyName, keyName);
                this.m_sortedOptions.Add(keyName, shortKeyName);
            }
            this.m_reader.Add(keyName, new RegisteredOption
            {
                OptionName = optionName,
                ValueReader = valueReader
            });
        }

        public void ReadOptions(ICommandLineOption option)

        {
            foreach (ICommandLineOption attribute in option.Attributes)
            {
                string key;
                // An alias is swapped for its full name; otherwise the name is used as given, so
                // either form is accepted.
                if (!this.m_sortNameMap.TryGetValue(attribute.Name, out key)) {
                    key = attribute.Name; 
                }

                RegisteredOption registeredOption;
                if(!this.m_reader.TryGetValue(key, out registeredOption)) {
                    throw new CommandLineUsageException(string.Format(Devart.Shell.ErrorsRes.CmdLineUnknownSwitch, attribute.Name));
                }

                object value = null;
                // Any exception from the reader, whatever its type, is replaced by a
                // CommandLineException with exit code 15 that names the value and the switch; the
                // original exception is not kept.
                try
                {
                    value = registeredOption.ValueReader(attribute.Value);
                }
                catch
                {
                    throw new CommandLineException(CommandLineExitCodes.InvalidArgumentValue ,string.Format(Devart.Shell.ErrorsRes.InvalidParameterValue, attribute.Value, attribute.Name));
                }

                this.m_options.SetValue(registeredOption.OptionName, value);
            }
        }

        public string GetOptionsDescription()
        {
           StringBuilder optionsDescriptionBuilder = new StringBuilder();

            // Only switches with an alias are listed, since m_sortedOptions holds only those.
            // Example: switch 'database' with alias 'db' and display text 'Database name' gives
            // 'database, db: Database name' followed by a blank line.
            foreach (KeyValuePair<string, string> kvp in this.m_sortedOptions)
            {               
                optionsDescriptionBuilder.Append(kvp.Key);
                if (!string.IsNullOrEmpty(kvp.Value))
                {
                    optionsDescriptionBuilder.Append(", ").Append(kvp.Value);
                }
                string keyDescription = GetOptionDisplayText(this.m_reader[kvp.Key].OptionName);
                if (!string.IsNullOrEmpty(keyDescription))
                {
                    optionsDescriptionBuilder.Append(": ").AppendLine(keyDescription).AppendLine();
                } 
            }
            return optionsDescriptionBuilder.ToString();
        }

        private string GetOptionDisplayText(string option)
        {
            string text = this.m_controller?.GetDisplayText(null, this.m_options, option);
            if (string.IsNullOrEmpty(text))
            {
                // Falls back to the metadata display text; the indexer throws KeyNotFoundException
                // if the option name is not an Id in the group.
                text = this.m_optionNameInfoMap[option].DisplayText;
            }
            return text;
        }
    }
}
