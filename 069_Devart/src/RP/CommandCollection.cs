/*
 * Stores commands in a Hashtable keyed by command name, created on first use, and finds them again
 * by that name. Disposing the collection disposes every stored command and empties the table.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using Devart.Shell;

namespace RP {
	internal sealed class CommandCollection : IDisposable {
        Hashtable commands;
        readonly string name;
        readonly Guid id;
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandCollection"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="guid">The GUID.</param>
        public CommandCollection(string name, Guid guid) {
            this.name = name;
            id = guid;
        }
		
        public string Name {
            get {
                return name;
            }
        }
        
        [Obsolete]
        public Guid Id {
            get {
                return id;
            }
        }
        
        public Hashtable Commands {
            get {
                // Created on first access, so Dispose on a collection that never used Commands has
                // nothing to do.
                if(commands == null) {
                    commands = new Hashtable();
                }
                return commands;
            }
        }
        
        public void Add(ICommand command) {
			// Hashtable.Add throws on a duplicate or null name, so each name can be registered
			// only once.
			Commands.Add(command.Name, command);
		}
		
		public ICommand Find(string name) {
            // Returns null when the name is absent or the stored value is not an ICommand.
            return Commands[name] as ICommand;
		}
        
        public void Dispose() {
            if(commands != null) {
                // Every stored value is cast to Command, so only Command instances may be added
                // for Dispose to succeed.
                foreach(object command in commands.Values) {
                    ((Command)command).Dispose();
                }
                commands.Clear();
            }
        }
    }
}
