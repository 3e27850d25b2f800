/*
 * Routes IDE command execution and status queries, each identified by a group Guid and a numeric
 * id, to the shell's named commands. AddCommand maps each Guid/id pair to a command name and
 * group, and the command itself is resolved on first use. Exec and QueryStatus try the primary
 * target, then the secondary target, then a target chosen by the command's group, and turn the
 * resulting status into OLE command HRESULTs. List commands act as IDE combo boxes, with their
 * values and items passed through VARIANT pointers.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.OLE.Automation;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System.ComponentModel.Design;
using Devart.Shell.Controls;
using Devart.Ole.UndoManager;
using Devart.Shell.TextEditor.Interfaces;
using Devart.Shell.Utils;
using SAFEARRAY = System.OLE.Automation.SAFEARRAY;
using SAFEARRAYBOUND = System.OLE.Automation.SAFEARRAYBOUND;

namespace Devart.Shell.Vs {
	sealed class VsCommandService : CommandService, IVsCommandService {
		/// <summary>
		/// Keys are CommandID values built from the group Guid and the command id; values are
		/// CommandReference objects.
		/// </summary>
		private Hashtable commandTable;

		class CommandReference {
			private string name;
			private string group;
			private ICommand command;

			public CommandReference(string name, string group) {
				this.name = name;
				this.group = group;
			}

			/// <summary>
			/// A found command is cached. A null result is not, so the lookup is retried on each
			/// access until the command exists.
			/// </summary>
			public ICommand Command {
				get {
					if (this.command == null)
						this.command = ServiceManager.Commands.FindCommand(name, group);
					return command;
				}
			}
		}

		public VsCommandService() {
			commandTable = new Hashtable();
		}

		private ICommand GetCommand(ref Guid guid, int cmdId) {
			CommandReference reference = commandTable[new CommandID(guid, cmdId)] as CommandReference;
			if (reference == null)
				return null;
			return reference.Command;
		}

		#region IVsCommandService Members

		public bool AddCommand(Guid groupId, int commandId, string commandName, string commandGroup) {
			CommandID cmdID = new CommandID(groupId, commandId);
			// A pair that is already registered keeps its first mapping, and the call returns
			// false.
			if (this.commandTable[cmdID] != null)
				return false;
			commandTable.Add(cmdID, new CommandReference(commandName, commandGroup));
			return true;
		}

		public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut, ICommandTarget commandTarget, ICommandTarget secondaryTarget) {
			try {
				ICommand command = GetCommand(ref pguidCmdGroup, (int)nCmdID);
				if (command == null)
					return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;

				// Combos skip the target chain; their value exchange goes entirely through
				// ProcessCombo.
				IListCommand combo = command as IListCommand;
				if (combo != null)
					return ProcessCombo(combo, pvaIn, pvaOut);

				CommandStatus status = CommandStatus.NotSupported;

				// Each target is asked UpdateCommand first and invoked only when it answers
				// Supported and the command is Enabled. A later target is tried only while the
				// status is not Supported. For example, if the primary target answers NotSupported
				// and the secondary answers Supported for a disabled command, the status is
				// Supported, the group target is skipped, and S_OK returns without any invocation.
				if (commandTarget == null && secondaryTarget == null)
					status = InvokeCommand(command, null);
				else {
					if (commandTarget != null) {
						status = commandTarget.UpdateCommand(command, null);
						if (status == CommandStatus.Supported && command.Enabled)
							status = commandTarget.InvokeCommand(command, null);
					}

					if (status != CommandStatus.Supported && secondaryTarget != null) {
						status = secondaryTarget.UpdateCommand(command, null);
						if (status == CommandStatus.Supported && command.Enabled)
							status = secondaryTarget.InvokeCommand(command, null);
					}
                    if(status != CommandStatus.Supported) {
						commandTarget = GetTargetByGroup(command.Group, true);
						if(commandTarget != null) {
							status = commandTarget.UpdateCommand(command, null);
							if(status == CommandStatus.Supported && command.Enabled)
								status = commandTarget.InvokeCommand(command, null);
						}
					}
				}
				
				// Unknown maps to OLECMDERR_E_UNKNOWNGROUP and NotSupported to
				// OLECMDERR_E_NOTSUPPORTED. Any other status that is not Supported maps to E_FAIL.
				if(status == CommandStatus.Unknown)
					return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
				if(status == CommandStatus.NotSupported)
					return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
				if(status != CommandStatus.Supported)
					return VSConstants.E_FAIL;
				return VSConstants.S_OK;

			} catch(Exception e) {
				// The exception goes to ServiceManager.HandleException, and the IDE still receives
				// S_OK.
				ServiceManager.HandleException(this, e);
				return VSConstants.S_OK;
			}
		}

		public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText, ICommandTarget commandTarget, ICommandTarget secondaryTarget) {
			try {
				// Only one command per call is handled; any other count returns E_INVALIDARG.
				if (cCmds != 1)
					return VSConstants.E_INVALIDARG;

				ICommand command = GetCommand(ref pguidCmdGroup, (int)prgCmds[0].cmdID);
				if (command == null)
					return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;

				IListCommand combo = command as IListCommand;
				// If an earlier query left FillItems set, the items are cleared first. FillItems
				// is then set so the list gets rebuilt.
				if (combo != null) {
					if (combo.FillItems)
						combo.Clear();
					combo.FillItems = true;
				}

				CommandStatus status = CommandStatus.NotSupported;

				if (commandTarget == null && secondaryTarget == null)
					status = UpdateCommand(command, null);
				else {
					if (commandTarget != null)
						status = commandTarget.UpdateCommand(command, null);
					if (status != CommandStatus.Supported && secondaryTarget != null)
						status = secondaryTarget.UpdateCommand(command, null);
					
					if(status != CommandStatus.Supported) {
						commandTarget = GetTargetByGroup(command.Group, false);
						if(commandTarget != null)
							status = commandTarget.UpdateCommand(command, null);
					}
				}

				if (status == CommandStatus.Unknown)
					return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
				if (status == CommandStatus.NotSupported)
					return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
				if (status != CommandStatus.Supported)
					return VSConstants.E_FAIL;

				// The flags start from SUPPORTED and add ENABLED, LATCHED for checked commands and
				// INVISIBLE for hidden ones.
				prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;

				if (command.Enabled)
					prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
				if (command.Checked)
					prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_LATCHED;
				if (!command.Visible)
					prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_INVISIBLE;

				if (pCmdText != IntPtr.Zero) {
					OLECMDTEXT ct = (OLECMDTEXT)Marshal.PtrToStructure(pCmdText, typeof(OLECMDTEXT));
					if (ct.cmdtextf == (uint)OLECMDTEXTF.OLECMDTEXTF_NAME && command.Text != null) {
						string cmdText = command.Text;
						// The text is copied directly into the caller's OLECMDTEXT, where offset 4
						// is cwActual and the characters start at offset 12. With cwBuf 10 and an
						// 11-character text, size is 9: nine UTF-16 units are copied, a terminator
						// goes at index 9, and cwActual becomes 10. An empty text, or cwBuf of 1
						// or less, writes nothing.
						int size = (int)ct.cwBuf - 1;
						if (cmdText.Length < size)
							size = cmdText.Length;
						if (size > 0) {
							Marshal.WriteInt32(pCmdText, 4, size + 1);
							IntPtr pString = Marshal.StringToBSTR(cmdText);
							for (int i = 0; i < size; i++)
								Marshal.WriteInt16(pCmdText, 12 + i * 2, Marshal.ReadInt16(pString, i * 2));
							Marshal.WriteInt16(pCmdText, 12 + size * 2, 0);
							Marshal.FreeBSTR(pString);
						}
					}
				}

				return VSConstants.S_OK;
			} catch (Exception e) {
				ServiceManager.HandleException(this, e);
				return VSConstants.S_OK;
			}
		}

		#endregion

		/// <summary>
		/// Only one direction is served per call. A non-null pvaIn sets the combo value and wins if
		/// both pointers are given; with only pvaOut, the combo fills the caller's VARIANT.
		/// </summary>
		private static int ProcessCombo(IListCommand combo, IntPtr pvaIn, IntPtr pvaOut) {
			if (combo == null)
				return VSConstants.E_INVALIDARG;
			if (pvaIn == IntPtr.Zero && pvaOut == IntPtr.Zero)
				return VSConstants.E_INVALIDARG;

			if (pvaIn != IntPtr.Zero) { // new value for the combobox
				VARIANT variant = (VARIANT)Marshal.PtrToStructure(pvaIn, typeof(VARIANT));
                if (variant.vt == (short)VarEnum.VT_BSTR) {
                    string value = Marshal.PtrToStringBSTR(new IntPtr(variant.variant));

					int i, count = combo.Items.Length;
                    for (i = 0; i < count; i++) {
                        // A string that matches an item's text selects that item. With no match,
                        // the text is kept as typed and the command is still invoked.
                        if (combo.Items[i].Text == value) {
                            combo.SelectedIndex = i;
                            combo.Text = value;
                            ((ICommandTarget)ServiceManager.Commands).InvokeCommand(combo, null);
                            break;
                        }
                    }
					if (i == count) {
						combo.Text = value;
						((ICommandTarget)ServiceManager.Commands).InvokeCommand(combo, null);
					}
                } else if (variant.vt == (short)VarEnum.VT_I2 || variant.vt == (short)VarEnum.VT_I4) {
                    // An integer variant is used directly as the item index.
                    combo.SelectedIndex = variant.variant;
                    ((ICommandTarget)ServiceManager.Commands).InvokeCommand(combo, null);
				}
			}
			else { // need to get the list of items from the combobox
				VARIANT variant = (VARIANT)Marshal.PtrToStructure(pvaOut, typeof(VARIANT));
                if (variant.vt == (short)VarEnum.VT_ARRAY) {
					IntPtr pArray;
                    SAFEARRAYBOUND bound;
					IntPtr[] values = new IntPtr[1];
                    int elemSize, i;

					int count = combo.Items.Length;
					bound.lLbound = 0;
					bound.cElements = count;

					IntPtr pbound = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SAFEARRAYBOUND)));
					Marshal.StructureToPtr(bound, pbound, true);
					// Creates a one-dimensional, zero-based SAFEARRAY of BSTRs sized to the item
					// count. It is filled element by element using its element size and handed
					// back in the VARIANT as VT_ARRAY|VT_BSTR.
					pArray = SAFEARRAY.SafeArrayCreate((short)VarEnum.VT_BSTR, 1, pbound);
					Marshal.FreeHGlobal(pbound);
					elemSize = SAFEARRAY.SafeArrayGetElemsize(pArray);
					SAFEARRAY.SafeArrayAccessData(pArray, values);
					for (i = 0; i < count; i++)
						Marshal.WriteIntPtr(new IntPtr((int)values[0] + i * elemSize), Marshal.StringToBSTR(combo.Items[i].Text));
					SAFEARRAY.SafeArrayUnaccessData(pArray);
			        
					variant.vt = (short)((int)VarEnum.VT_ARRAY | (int)VarEnum.VT_BSTR);
					variant.variant = (int)pArray;
                    Marshal.StructureToPtr(variant, pvaOut, true);
                }
                else if (variant.vt == (short)VarEnum.VT_BSTR) {
					string text = null;
					// The selected item's text is used when SelectedIndex is in range, and
					// combo.Text otherwise. An empty item list or a null text yields an empty
					// string.
					if (combo.Items.Length > 0) {
						text = combo.Text;
							if(combo.SelectedIndex >= 0 && combo.SelectedIndex < combo.Items.Length)
								text = combo.Items[combo.SelectedIndex].Text;
					}
					if (text == null)
						text = string.Empty;
                    variant.vt = (short)VarEnum.VT_BSTR;
					variant.variant = (int)Marshal.StringToBSTR(text);
					
                    Marshal.StructureToPtr(variant, pvaOut, true);
                }
			}

			return VSConstants.S_OK;
		}

	}
}
