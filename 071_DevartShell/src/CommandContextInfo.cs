/*
 * Records a named, Guid-identified context together with the command bar names and tool window
 * Guids attached to it. Each attach call ignores duplicates, so both lists hold unique values.
 */
using System;
using System.Collections;

namespace Devart.Shell
{
	internal sealed class CommandContextInfo  
	{ 
		public CommandContextInfo( string name, Guid id)
		{
			this.Name = name;
			this.Id = id;
			this.AttachedBars = new ArrayList();
			this.AttachedToolWindows = new ArrayList();
		}

		public void AttachCommandBar(string name)
		{
			// ArrayList.Contains compares with Equals, so bar names match by exact string value
			// and boxed Guids match by value.
			if (this.AttachedBars.Contains(name))
				return;
			this.AttachedBars.Add(name);
		}

		public void AttachToolWindow(Guid id)
		{
			if (this.AttachedToolWindows.Contains(id))
				return;
			this.AttachedToolWindows.Add(id);
		}
		
		public string  Name;
		public Guid Id;
		public ArrayList AttachedBars;
		public ArrayList AttachedToolWindows;
	}
}
