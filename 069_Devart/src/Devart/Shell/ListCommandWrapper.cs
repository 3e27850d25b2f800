/*
 * Extends a command with a list of items that is filled on demand. A caller sets LoadAction, and
 * LoadItems runs it with a fresh ListCommandLoadParams, then copies the items and highlight it
 * produced into this command. LoadAsync and the cancellation token are only stored or passed on
 * here; honouring them is left to the load action and its caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Devart.Shell
{
	internal sealed class ListCommandWrapper : CommandWrapper, IListCommand, ICommand, IImageListCommand, IListCommandLoader
	{
		#region Fields

		private readonly List<object> items;
		private bool loadAsync = false;
		private Action<IListCommandLoadParams> loadAction = null;
		private object selectedItem = null;
		private object highlightItem;
		private IImageCollection imageList;

		#endregion

		#region .ctor

		public ListCommandWrapper(string cmdName, string cmdGroup, string cmdCategory, string text, string toolTip, int imageId, CommandBehaviour behaviour)
			: base(cmdName, cmdGroup, cmdCategory, text, toolTip, imageId, behaviour)
		{
			items = new List<object>();
		}

		#endregion

		#region IImageListCommand members

		public IEnumerable<object> Items
		{
			get { return items; }
		}

		public bool LoadAsync
		{
			get { return loadAsync; }
			set { loadAsync = value; }
		}

		public Action<IListCommandLoadParams> LoadAction
		{
			get { return loadAction; }
			set { loadAction = value; }
		}

		public object SelectedItem
		{
			get { return selectedItem; }
			set { selectedItem = value; }
		}

		public object HighlightItem
		{
			get { return highlightItem; }
			private set { highlightItem = value; }
		}

		public IImageCollection ImageList
		{
			get { return imageList; }
			set { imageList = value; }
		}

		#endregion

		#region IListCommandLoader

		public void LoadItems(CancellationToken ct)
		{
			if(LoadAction == null)
				return;

			ListCommandLoadParams par = new ListCommandLoadParams(ct);

			// Items are cleared before the action runs, so if the action throws, the list stays
			// empty.
			items.Clear();
			LoadAction(par);
			HighlightItem = par.HighlightItem;
			// A null highlight leaves the previous SelectedItem unchanged.
			if (HighlightItem != null)
				this.SelectedItem = HighlightItem;
			foreach(object item in par.Items)
			{
				items.Add(item);
			}
		}

		#endregion

		#region overrides

		internal override void ResetToDefaultState()
		{
			base.ResetToDefaultState();

			// With the action cleared, later LoadItems calls return at once and keep whatever
			// items were last loaded.
			this.LoadAction = null;
		}
		#endregion
	}
}
