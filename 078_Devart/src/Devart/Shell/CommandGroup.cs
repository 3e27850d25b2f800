using System;
using System.Collections;

namespace Devart.Shell
{
  /// <summary>
  /// Group that commands registered by specific package belongs to.
  /// </summary>
  internal sealed class CommandGroup: IDisposable
  {
    private string name;
    private Guid moduleId;
    /// <summary>
    /// Created on first access through Commands, so Dispose must check the field for null and not
    /// use the property.
    /// </summary>
    private Hashtable commands;
      
    public CommandGroup(string name, Guid moduleId)
    {
      this.name = name;
      this.moduleId = moduleId;
    }

    public string Name { get { return name; } }

    public Guid ModuleId { get { return moduleId; } }

    public Hashtable Commands 
    {
      get 
      {
        if (commands == null)
          commands = new Hashtable();
        return commands;
      }
    }

    public void AddCommand(ICommand command)
    {
      // Hashtable.Add throws on a name already in the group; CommandService checks for duplicates
      // first so it can report a clearer message.
      Commands.Add(command.Name, command);
    }

    /// <summary>
    /// Searches iven command in the specified command group.
    /// </summary>
    /// <param name="commandName">Name of the command to search.</param>
    public ICommand FindCommand(string commandName)
    {
      return Commands[commandName] as ICommand;
    }

    public void Dispose()
    {
      if (commands != null)
      {
        // Every value is cast to Command, so adding any other ICommand type would make Dispose
        // throw.
        foreach (Command cmd in commands.Values)
        {
          cmd.Dispose();
        }
        commands.Clear();
      }
    }
  }
}
