/*
 * Holds a named, GUID-identified set of commands keyed by command name, in a Hashtable created on
 * first use, and disposes those commands with the group.
 */
using System;
using System.Collections;

namespace Devart.Shell.Vs
{
    internal sealed class CommandGroup : IDisposable
    {
        private string name;
        private Guid id;
        private Hashtable commands;

        public CommandGroup(string name, Guid id)
        {
            this.name = name;
            this.id = id;
        }

        public string GetName()
        {
            return name;
        }

        public Guid GetGuid()
        {
            return id;
        }

        public Hashtable GetCommands()
        {
            if (commands == null)
                commands = new Hashtable();
            return commands;
        }

        public void AddCommand(ICommand command)
        {
            // Hashtable.Add throws ArgumentException if a command with the same name is already
            // present.
            GetCommands().Add(command.Name, command);
        }

        public ICommand FindCommand(string name)
        {
            // Returns null for an unknown name.
            return GetCommands()[name] as ICommand;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (commands != null)
            {
                // Each stored command must be a CommandInfo2, because the typed loop throws
                // InvalidCastException for any other ICommand.
                foreach (CommandInfo2 item in commands.Values)
                {
                    item.Dispose();
                }

                commands.Clear();
            }
        }

        #endregion
    } 
}
