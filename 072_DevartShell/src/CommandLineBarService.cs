/*
 * Implements ICommandBarService with no command bars behind it. Every Add, Load, Unload,
 * ShowPopup, RegisterPopupProvider, CopyTo and UpdateControls call returns without effect and
 * keeps no state between calls. Count reports -1, and IsSynchronized and PopupMenuVisible report
 * false. Both indexers, GetEnumerator, SyncRoot and GetPopupProvider throw
 * NotImplementedException, so callers can't walk or look up bars through this service.
 */
using System;
using System.Collections;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using System.Drawing;
using Devart.Shell.Common;
using Devart.Shell.Common.Attributes;

namespace Devart.Shell
{
	/// <summary>
	/// Summary description for CommandLineBarService.
	/// </summary>
	internal class CommandLineBarService : ICommandBarService
	{
		public ICommandBar this[string name]
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public ICommandBar this[int index]
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// The -1 is not a bar count to loop over, because both indexers throw for any argument.
		/// </summary>
		public int Count
		{
			get
			{
				return -1;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public bool PopupMenuVisible
		{
			get
			{
				return false;
			}
		}

		public object SyncRoot
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public void AddBarComboBox(CommandBarControlType type, string commandName, string commandGroup, string commandBarName, int position, int width, bool showCaption)
		{
		}

		public void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string commandBarName, int position, CommandBarItemFlags flags)
		{
		}

		public void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string commandBarName, int position, string attachedCommandBar)
		{
		}

		public void AddCommandBar(CommandBarType type, string name, string displayName, string parentName, int position, bool defaultVisible, string commandName, string commandGroup, Guid id)
		{
		}

		public void CopyTo(Array array, int index)
		{
		}

		public IEnumerator GetEnumerator()
		{
			throw new NotImplementedException();
		}

		public IPopupProvider GetPopupProvider(Type objectType)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Reports Supported without running the command or touching the objects or target.
		/// UpdateCommand below answers the same way and leaves the command's state unchanged.
		/// </summary>
		public CommandStatus InvokeCommand(ICommand command, ICollection objects, ICommandTarget primaryCommandTarget)
		{
			return CommandStatus.Supported;
		}

		public void Load()
		{
		}

		public void RegisterPopupProvider(Type objectType, IPopupProvider provider)
		{
		}

		public void ShowPopup(Point position, ICollection objects, ICommandTarget primaryCommandTarget)
		{
		}

		public void ShowPopup(string popupMenuBarName, Point position, ICommandTarget primaryCommandTarget)
		{
		}

		public void Unload()
		{
		}

		public CommandStatus UpdateCommand(ICommand command, ICollection objects, ICommandTarget primaryCommandTarget)
		{
			return CommandStatus.Supported;
		}

		public void UpdateControls()
		{
		}
	}
}
