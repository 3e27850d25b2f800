/*
 * A Command that also carries a list of items filled on demand. Callers assign LoadAction, and
 * LoadItems passes it a fresh ListCommandLoadParams. The items and highlight item the action sets
 * on it are copied into the command. SelectedItem, ImageList and LoadAsync are stored as given.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using Devart.Shell;

namespace RP {
    internal sealed class ListCommand : Command, IListCommand, ICommand, IImageListCommand, IListCommandLoader {
        List<object> items;
        bool loadAsync;
        Action<IListCommandLoadParams> loadAction;
        object selectedItem;
        object highlightItem;
	    IImageCollection imageList;
		
		public ListCommand(Guid id, string name, string group, string category, string text, string tooltip, int imageIndex, CommandBehaviour behaviour) : 
							base(id, name, group, category, text, tooltip, imageIndex, behaviour) {
            items = new List<object>();
        }
        
        public IEnumerable<object> Items {
            get {
                return items;
            }
        }
        
        public bool LoadAsync {
            get {
                return loadAsync;
            }

            set {
                loadAsync = value;
            }
        }

        public Action<IListCommandLoadParams> LoadAction {
            get {
                return loadAction;
            }
            
            set {
                loadAction = value;
            }
        }

        public object SelectedItem {
            get {
                return selectedItem;
            }

            set {
                selectedItem = value;
            }
        }
        
        public object HighlightItem {
            get {
                return highlightItem;
            }

            private set {
                highlightItem = value;
            }
        }
        
        public IImageCollection ImageList {
            get {
                return imageList;
            }
            
            set {
                imageList = value;
            }
        }

        /// <summary>
        /// Without a LoadAction the current items are kept as they are.
        /// </summary>
        public void LoadItems() {
            if(LoadAction == null) {
                return;
            }
            ListCommandLoadParams listParams = new ListCommandLoadParams();
            // Items are cleared before the action runs, so if the action throws the list stays
            // empty and HighlightItem keeps its old value.
            items.Clear();
            LoadAction(listParams);
            HighlightItem = listParams.HighlightItem;
            // The action must assign Items; a null Items would fail here after the list was
            // already cleared.
            foreach(object item in listParams.Items) {
                items.Add(item);
            }
        }

        internal override void ResetToDefaultState() {
            base.ResetToDefaultState();
            // Dropping the loader makes later LoadItems calls no-ops until a new LoadAction is
            // assigned.
            LoadAction = null;
        }
    }

    /// <summary>
    /// Carries results out of a LoadAction: the action sets Items and HighlightItem, and
    /// ListCommand.LoadItems reads them back.
    /// </summary>
    internal sealed class ListCommandLoadParams : IListCommandLoadParams {
        System.Collections.IEnumerable items;
        object highlightItem;
        public System.Collections.IEnumerable Items {
            get {
                return items;
            }
            
            set {
                items = value;
            }
        }

        public object HighlightItem {
            get {
                return highlightItem;
            }
            
            set {
                highlightItem = value;
            }
        }
    }
}
