/*
 * Implements the command bar, popup, service and collection members of ICommandBarService without
 * keeping any state. The add, show, register, update, load and unload methods return without doing
 * anything. InvokeCommand and UpdateCommand report CommandStatus.Enabled for any command, and
 * PopupMenuVisible and IsSynchronized always read false.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraBars;
using System.Collections;

using DevExpressPopupMenu = DevExpress.XtraBars.PopupMenu;
using System.Collections.Generic;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraEditors.Repository;

using DevExpress.XtraTabbedMdi;
using DevExpress.XtraBars.Ribbon;

namespace Devart.Shell 
{
	internal class CommandBarService: ICommandBarService
	{
		public CommandBarService()
		{
		}

		#region Public methods

		public void ShowPopup(Point location, ICollection items, ICommandTarget target)
		{
		}

        public void ShowPopup(string name, Point location, ICommandTarget target)
        {
        }

		public void AddCommandBar(CommandBarType type, string name, string caption, string category, int order, bool visible, 
			string menuGroup, string commandGroup, Guid guid)
		{
		}

		public void AddBarControl(CommandBarControlType type, string popupName, string commandBarName, string category, int order, CommandBarItemFlags itemFlags)
		{
		}

         public void AddBarComboBox(CommandBarControlType type, string popupName, string commandBarName, string category, int width, int order, bool readOnly)
         {
         }

	    public void AddBarControl(CommandBarControlType type, string popupName, string commandBarName, string category, int order, string iconPath)
	    {
	    }

        #endregion

        #region ICommandBarService Members

		public ICommandBar this[string name]
		{
			get
			{
				throw new System.NotImplementedException();
			}
		}
		
		public ICommandBar this[int index]
		{
			get
			{
				throw new System.NotImplementedException();
			}
		}

		public void UpdateControls()
		{
		}

		public IPopupProvider GetPopupProvider(Type type)
		{
			throw new System.NotImplementedException();
		}

		public void RegisterPopupProvider(Type type, IPopupProvider provider)
		{
		}

		/// <summary>
		/// Returns Enabled without looking at the command, selection or target, so callers treat
		/// every command as available.
		/// </summary>
		public CommandStatus InvokeCommand(ICommand command, ICollection selection, ICommandTarget target)
		{
		    return CommandStatus.Enabled;
		}

		/// <summary>
		/// Gives the same answer as InvokeCommand: Enabled for every command, whatever the
		/// selection or target.
		/// </summary>
		public CommandStatus UpdateCommand(ICommand command, ICollection selection, ICommandTarget target)
		{
		    return CommandStatus.Enabled;
		}
	
		#endregion

		#region IService Members

		public void Load()
		{
		}

		public void Unload()
		{
		}
	
		#endregion

		#region ICollection Members

		public int Count => -1;

	    public void CopyTo(Array array, int index)
		{
		}

		public bool IsSynchronized => false;

	    public object SyncRoot
		{
			get
			{
				throw new System.NotImplementedException();
			}
		}

		#endregion
		
		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			throw new System.NotImplementedException();
		}
	
	    #endregion

		#region IPopupService Members

		/// <summary>
		/// Always false, because this class tracks no popup menu.
		/// </summary>
		public bool PopupMenuVisible => false;

	    #endregion

	}
}
