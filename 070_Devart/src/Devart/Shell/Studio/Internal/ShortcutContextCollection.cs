/*
 * Holds the shortcut contexts of one SchemeService. It builds each context's command lookups as
 * soon as the context is inserted, provided the service has an active scheme. Contexts added
 * earlier keep empty lookups until CreateCommands is called on them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Studio.Internal;
#pragma warning disable 618
 
namespace Devart.Shell.Studio.Internal
{
	internal class ShortcutContextCollection : CollectionBase, IShortcutContextCollection
	{
		private SchemeService manager;
		
		public ShortcutContextCollection(SchemeService manager)
		{
			this.manager = manager;
		}

		public ShortcutContext this[int index]
		{
			get
			{
				return (ShortcutContext)List[index];
			}
		}

		public IShortcutContext this[string name]
		{
			get
			{
				// Linear search: the first context with a matching name wins, and an unknown name
				// yields null.
				for (int i = 0; i < Count; i++)
					if ((List[i] as IShortcutContext).Name == name)
						return List[i] as IShortcutContext;
				return null;
			}
		}

		IShortcutContext IShortcutContextCollection.this[int index]
		{
			get
			{
				return (IShortcutContext)List[index];
			}
		}

		#region IShortcutContextCollection Members

		public IShortcutContext Add(string name, string displayName, string resourceName)
		{
			IShortcutContext context = new ShortcutContext(name, displayName, resourceName, manager);
			List.Add(context);
			return context;
		}

		public void Remove(IShortcutContext context)
		{
			// The context named "Global" can never be removed through this method.
			if (context.Name == "Global")
				throw new InvalidOperationException("Cannot delete global context.");
			int index = List.IndexOf(context);
			if (index > 0)
				RemoveAt(index);
		}

		public int Add(IShortcutContext context)
		{
			return List.Add(context);
		}
		#endregion

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			// Both Add overloads reach here through List.Add. An item that is not a
			// ShortcutContext makes this cast throw, but only while a scheme is active.
			if (manager.ActiveScheme != null)
				((ShortcutContext)value).CreateCommands();
		}
	}
}
