/*
 * Models shell commands and their lists and registries. ShellCommand keeps a command's name, text,
 * tooltip, image id and enabled, checked and visible state, and records the bar controls that show
 * it. ListCommand adds a list of text items built from ListCommandItem, with a selected index and
 * a highlighted entry. CommandRegistry keys commands by name in a Hashtable created on first use,
 * returns them on lookup and disposes them when it is disposed. Text, tooltip and image id change
 * only when the behaviour flags allow it, and images are loaded on first read from
 * ServiceManager.Images.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;
using Commands;
using ListItems;

namespace Commands {

  class ShellCommand : ICommandEx, IDisposable
  {
    /// <summary>
    /// A setter is honoured only when the behaviour passed to the constructor shares at least one
    /// bit with the matching mask; otherwise the assignment is silently ignored.
    /// </summary>
    const CommandBehaviour EditableTextFlags = (CommandBehaviour)24;
    const CommandBehaviour EditableToolTipFlags = (CommandBehaviour)8;
    const CommandBehaviour EditableImageFlags = (CommandBehaviour)32;

    bool _Checked;
    bool _Enabled;
    bool _Visible;
    string _ToolTip;
    string _Category;
    string _Group;
    string _Text;
    string _Name;

    int _ImageId = -1;
    System.Drawing.Image _Image = null;
    bool _ImageFromService = false;

    CommandBehaviour _Behaviour;

    string _DefaultText;
    string _DefaultToolTip;

    readonly List<ICommandBarControl> _Controls = new List<ICommandBarControl>();

    public ShellCommand(string name, string group, string category, string text, string toolTip, int imageId, CommandBehaviour behaviour)
    {
      _Name = name;
      _Text = text;
      _ToolTip = toolTip;
      _Group = group;
      _Category = category;
      _ImageId = imageId;
      // Invisible and Disabled are inverted into Visible and Enabled, so a behaviour with neither
      // flag yields a visible, enabled command.
      _Visible = (behaviour & CommandBehaviour.Invisible) == 0;
      _Enabled = (behaviour & CommandBehaviour.Disabled) == 0;
      _Behaviour = behaviour;
      // The defaults keep the constructor values even after Text or ToolTip are later changed.
      _DefaultText = text;
      _DefaultToolTip = toolTip;
      // Checked is set through its setter after Enabled, and that setter does not look at Enabled,
      // so Disabled together with Checked gives a disabled yet checked command.
      Checked = ((behaviour & CommandBehaviour.Checked) != 0);
    }

    public string DefaultText
    {
      get { return _DefaultText; }
    }

    public string DefaultToolTip
    {
      get { return _DefaultToolTip; }
    }

    public void AddControl(ICommandBarControl c)
    {
      _Controls.Add(c);
    }

    public void RemoveControl(ICommandBarControl c)
    {
      _Controls.Remove(c);
    }

    public void RemoveAllControls()
    {
      // Each control is removed through its own parent bar; the _Controls list is not emptied by
      // this loop.
      foreach (ICommandBarControl cmdBar in _Controls)
      {
        cmdBar.ParentBar.RemoveControl(cmdBar);
      }
    }

    public override string ToString()
    {
      // For example, category "Edit" and name "Copy" give "Edit.Copy".
      return Category + "." + Name;
    }

    public string Name
    {
      get { return _Name; }
    }

    public string Text
    {
      get { return _Text; }
      set
      {
        if (((_Behaviour & EditableTextFlags) != 0) && (_Text != value))
        {
          _Text = value;
        }
      }
    }

    public string ToolTip
    {
      get
      {
        // An empty tooltip falls back to the text with every '&' removed, so "&Open" reads as
        // "Open"; a null tooltip is returned as null.
        if (_ToolTip != null && _ToolTip.Equals(string.Empty))
        {
          return _Text.Replace("&", "");
        }

        return _ToolTip;
      }
      set
      {
        if (((_Behaviour & EditableToolTipFlags) != 0) && (_ToolTip != value))
        {
          _ToolTip = value;
        }
      }
    }

    public string Category
    {
      get { return _Category; }
    }

    public string Group
    {
      get { return _Group; }
    }

    public bool Enabled
    {
      get { return _Enabled; }
      set
      {
        if (_Enabled != value)
        {
          _Enabled = value;
          // Disabling also clears Checked, and enabling again does not restore it.
          if (!_Enabled) _Checked = false;
        }
      }
    }

    public bool Checked
    {
      get { return _Checked; }
      set
      {
        if (_Checked != value)
        {
          _Checked = value;
        }
      }
    }

    public bool Visible
    {
      get { return _Visible; }
      set
      {
        if (_Visible != value)
        {
          _Visible = value;
        }
      }
    }

    public int ImageId
    {
      get { return _ImageId; }
      set
      {
        if ((_Behaviour & EditableImageFlags) != 0)
        {
          if (_ImageId != value)
          {
            _ImageId = value;
            // A non-negative id drops the cached image so the next Image read fetches the new one
            // from the image service.
            if (_ImageId >= 0)
            {
              _Image = null;
            }
          }
        }
      }
    }

    public System.Drawing.Image Image
    {
      get
      {
        // Loaded once per id and cached; the flag marks it as owned by the service so Dispose
        // leaves it alone.
        if (_Image == null && _ImageId >= 0)
        {
          _Image = ServiceManager.Images.GetImage(_ImageId);
          _ImageFromService = true;
        }
        return _Image;
      }
    }

    public CommandBehaviour Behaviour
    {
      get { return _Behaviour; }
    }

    public IList<ICommandBarControl> Controls
    {
      get { return _Controls; }
    }

    public void Dispose()
    {
      // Only an image that is cached, has no service id and was not fetched from the service is
      // disposed here.
      if (_Image != null && _ImageId < 0 && !_ImageFromService)
      {
        _Image.Dispose();
        _Image = null;
      }
    }
  }
}

namespace ListCommands {

  sealed class ListCommand : ShellCommand, IListCommand
  {
    bool _FillItems;
    string _HighlightItem;
    List<IListCommandItem> _ListItems;
    IImageCollection _ImageList;
    /// <summary>
    /// Starts at -1 and is stored without any range check against the item count.
    /// </summary>
    int _SelectedIndex = -1;

    public ListCommand(string name, string group, string category, string text, string toolTip, int imageId, CommandBehaviour behaviour)
      : base(name, group, category, text, toolTip, imageId, behaviour)
    {
      _ListItems = new List<IListCommandItem>();
    }

    public int SelectedIndex
    {
      get { return _SelectedIndex; }
      set { _SelectedIndex = value; }
    }

    public bool FillItems
    {
      get { return _FillItems; }
      set { _FillItems = value; }
    }

    public IListCommandItem[] Items
    {
      // Returns a new array, so changing it does not change the command's items.
      get { return _ListItems.ToArray(); }
    }

    public string HighlightItem
    {
      get { return _HighlightItem; }
      set
      {
        // Accepted only when some item's text equals the value exactly (ordinal, case-sensitive);
        // any other value, null included, clears the highlight.
        if ((_ListItems != null) && Contains(value))
        {
          _HighlightItem = value;
        }
        else
        {
          _HighlightItem = null;
        }
      }
    }

    public IImageCollection ImageList
    {
      get { return _ImageList; }
      set { _ImageList = value; }
    }

    bool Contains(string item)
    {
      foreach (IListCommandItem listCmdItem in _ListItems)
      {
        if (listCmdItem.Text == item)
          return true;
      }
      return false;
    }

    public void AddItem(string item, int imageIndex = -1)
    {
      // Duplicate texts are allowed; each call appends a new item at the end.
      _ListItems.Add(new ListItems.ListCommandItem(item, imageIndex));
    }

    public void Clear()
    {
      // SelectedIndex and HighlightItem are left as they are.
      _ListItems.Clear();
    }
  }
}

namespace ListItems {

	sealed class ListCommandItem : IListCommandItem
	{
		string _Text;
		int _ImageIndex;

		/// <summary>
		/// An index of -1 is the default when no image is given.
		/// </summary>
		public ListCommandItem(string text, int imageIndex = -1)
		{
			Text = text;
			ImageIndex = imageIndex;
		}

		public string Text
		{
			get { return _Text; }
			set { _Text = value; }
		}

		public int ImageIndex
		{
			get { return _ImageIndex;}
			set {_ImageIndex = value; }
		}

		public override string ToString()
		{
			return Text;
		}
	}
}

namespace AddInRegistry {

  sealed class CommandRegistry : IDisposable
  {
    string _Name;

    Guid _ModuleId;
    Hashtable _Commands;

    public CommandRegistry(string name, Guid moduleId)
    {
      _Name = name;
      _ModuleId = moduleId;
    }

    public string Name
    {
      get { return _Name; }
    }

    public Guid ModuleId
    {
      get { return _ModuleId; }
    }

    public Hashtable EnsureCommands()
    {
      // The table is created on the first call, so a registry that never registered or looked up
      // anything holds no table.
      if (_Commands == null) _Commands = new Hashtable();
      return _Commands;
    }

    public void Register(ICommand command)
    {
      // Hashtable.Add throws if the name is already registered or is null; names are compared
      // case-sensitively.
      EnsureCommands().Add(command.Name, command);
    }

    // Looks up a command by name.
    public ICommand Find(string commandName)
    {
      // An unknown name gives null, as does a stored value that is not an ICommand.
      return EnsureCommands()[commandName] as ICommand;
    }

    public void Dispose()
    {
      if (_Commands != null)
      {
        // Each stored value is cast to ShellCommand before being disposed, then the table is
        // emptied.
        foreach (ShellCommand command in _Commands.Values)
        {
          command.Dispose();
        }
        _Commands.Clear();
      }
    }
  }
}
