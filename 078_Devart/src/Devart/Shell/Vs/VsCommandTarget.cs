/*
 * Answers Visual Studio command execution and status queries for commands registered by (group
 * Guid, numeric id). AddCommand stores only a name and text for each pair, and the real ICommand
 * is resolved lazily the first time Exec or QueryStatus looks it up. Both entry points try the
 * supplied chained targets first, then the after-target, then a target found by command group, and
 * convert the resulting CommandStatus into an HRESULT. List commands take a separate path that
 * exchanges the selection and the item list through native VARIANT and SAFEARRAY memory.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;

using Devart.Shell.Interfaces;
using Devart.Shell.Utils;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using Microsoft.VisualStudio.OLE.Interop;

namespace Devart.Shell.Vs
{
  internal sealed class VsCommandTarget : Devart.Shell.CommandTarget, IVsCommandService
  {
    /// <summary>
    /// Standard OLE VARTYPE codes. VT_ARRAY is a flag that gets OR-ed with an element type.
    /// </summary>
    private const int VT_I2 = 2;
    private const int VT_I4 = 3;
    private const int VT_BSTR = 8;
    private const int VT_ARRAY = 0x2000;

    /// <summary>
    /// Maps a CommandID (group Guid plus id) to a ChainStub. CommandID compares by value, so a
    /// freshly built key finds an existing entry.
    /// </summary>
    private Hashtable _CommandsById;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public VsCommandTarget() : base()
    {
      _CommandsById = new Hashtable();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private ICommand FindCommand(ref Guid guidCmdGroup, int nCmdId)
    {
      // Returns null both when the pair was never added and when the stub's lazy lookup finds no
      // command.
      ChainStub commandOrder = _CommandsById[new CommandID(guidCmdGroup, nCmdId)] as ChainStub;
      if (commandOrder == null)
        return null;
      return commandOrder.Command;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool AddCommand(Guid group, int id, string name, string text)
    {
      CommandID commandID = new CommandID(group, id);
      // Duplicate pairs are rejected with false, so the first registration wins.
      if (_CommandsById[commandID] != null)
        return false;

      _CommandsById.Add(commandID, new ChainStub(name, text));
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int Exec(ref Guid commandSet, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut, ICommandTarget chainedtarget, ICommandTarget chainedtargetAfter)
    {
      try
      {
        // A command that is not registered, or cannot be resolved, is reported as not supported.
        ICommand command = FindCommand(ref commandSet, (int)nCmdID);
        if (command == null)
          return (int)(Microsoft.VisualStudio.VSConstants.OLECMDERR_E_NOTSUPPORTED);

        IListCommand popupCommand = command as IListCommand;
        // List commands skip chained-target routing entirely and are handled through the VARIANT
        // arguments.
        if (popupCommand != null)
          return HandleListCommand(popupCommand, pvaIn, pvaOut);

        CommandStatus status = CommandStatus.Unknown;
        if (chainedtarget == null && chainedtargetAfter == null)
        {
          // With no chained targets supplied, the command runs through this target's own
          // InvokeCommand.
          status = InvokeCommand(command, null);
        }
        else
        {
          // Each target is invoked only if its UpdateCommand reports Supported and the command is
          // enabled. For example, if the first target reports Supported but the command is
          // disabled, the status stays Supported, nothing runs, and S_OK is returned.
          if (chainedtarget != null)
          {
            status = chainedtarget.UpdateCommand(command, null);
            if (status == CommandStatus.Supported && command.Enabled)
              status = chainedtarget.InvokeCommand(command, null);
          }
          if (status != CommandStatus.Supported && chainedtargetAfter != null)
          {
            status = chainedtargetAfter.UpdateCommand(command, null);
            if (status == CommandStatus.Supported && command.Enabled)
              status = chainedtargetAfter.InvokeCommand(command, null);
          }
          if (status != CommandStatus.Supported)
          {
            // The last fallback is looked up by the command's group, and the parameter is reused
            // to hold it.
            chainedtarget = FindChainedTarget(command.Group, true);
            if (chainedtarget != null)
            {
              status = chainedtarget.UpdateCommand(command, null);
              if (status == CommandStatus.Supported && command.Enabled)
                status = chainedtarget.InvokeCommand(command, null);
            }
          }
        }
        // Any status other than NotSupported, Unknown or Supported becomes E_FAIL.
        if (status == CommandStatus.NotSupported)
          return (int)(Microsoft.VisualStudio.VSConstants.OLECMDERR_E_NOTSUPPORTED);
        if (status == CommandStatus.Unknown)
          return (int)(Microsoft.VisualStudio.VSConstants.OLECMDERR_E_UNKNOWNGROUP);
        if (status != CommandStatus.Supported)
          return (int)(Microsoft.VisualStudio.VSConstants.E_FAIL);
      }
      catch (Exception e)
      {
        // Exceptions are passed to ServiceManager.HandleException, and the method then falls
        // through to S_OK.
        ServiceManager.HandleException(this, e);
      }
      return (int)Microsoft.VisualStudio.VSConstants.S_OK;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int QueryStatus(ref Guid commandSet, uint nCmdIDs, Microsoft.VisualStudio.OLE.Interop.OLECMD[] prgCmds, IntPtr pvaCommandText, ICommandTarget chainedtarget, ICommandTarget chainedtargetAfter)
    {
      try
      {
        // Only single-command queries are answered, so any other count returns E_INVALIDARG.
        if (nCmdIDs != 1)
          return (int)(Microsoft.VisualStudio.VSConstants.E_INVALIDARG);

        ICommand command = FindCommand(ref commandSet, (int)prgCmds[0].cmdID);
        if (command == null)
          return (int)(Microsoft.VisualStudio.VSConstants.OLECMDERR_E_NOTSUPPORTED);

        IListCommand popupCommand = command as IListCommand;
        if (popupCommand != null)
        {
          // If FillItems was already set, the items are cleared first, so a repeated query starts
          // with an empty list before the update runs.
          if (popupCommand.FillItems)
            popupCommand.Clear();
          popupCommand.FillItems = true;
        }

        // Status is resolved in the same order as in Exec, but only UpdateCommand is called, and
        // the group lookup passes false.
        CommandStatus status = CommandStatus.Unknown;
        if (chainedtarget == null && chainedtargetAfter == null)
        {
          status = UpdateCommand(command, null);
        }
        else
        {
          if (chainedtarget != null)
            status = chainedtarget.UpdateCommand(command, null);
          if (status != CommandStatus.Supported && chainedtargetAfter != null)
            status = chainedtargetAfter.UpdateCommand(command, null);
          if (status != CommandStatus.Supported)
          {
            chainedtarget = FindChainedTarget(command.Group, false);
            if (chainedtarget != null)
              status = chainedtarget.UpdateCommand(command, null);
          }
        }

        if (popupCommand != null)
        {
          // After the update, Text is synchronized: an empty list clears it, a selected index
          // inside the list copies that item's text, and otherwise Text is left unchanged.
          if (popupCommand.Items.Length == 0)
            popupCommand.Text = string.Empty;
          else if (popupCommand.SelectedIndex > -1 && popupCommand.SelectedIndex < popupCommand.Items.Length)
            popupCommand.Text = popupCommand.Items[popupCommand.SelectedIndex].Text;
        }

        if (status == CommandStatus.NotSupported)
          return (int)(Microsoft.VisualStudio.VSConstants.OLECMDERR_E_NOTSUPPORTED);
        if (status == CommandStatus.Unknown)
          return (int)(Microsoft.VisualStudio.VSConstants.OLECMDERR_E_UNKNOWNGROUP);
        if (status != CommandStatus.Supported)
          return (int)(Microsoft.VisualStudio.VSConstants.E_FAIL);

        // SUPPORTED is always set here, and ENABLED, LATCHED and INVISIBLE are added from the
        // command's state.
        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
        if (command.Enabled)
          prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
        if (command.Checked)
          prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_LATCHED;
        if (!command.Visible)
          prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_INVISIBLE;
        if (pvaCommandText != IntPtr.Zero)
        {
          OLECMDTEXT cmdText = (OLECMDTEXT)Marshal.PtrToStructure(pvaCommandText, typeof(OLECMDTEXT));
          // The caller's OLECMDTEXT is filled only when it asks for the command name and Text is
          // not null.
          if (cmdText.cmdtextf == (uint)OLECMDTEXTF.OLECMDTEXTF_NAME && command.Text != null)
          {
            string text = command.Text;
            // One buffer slot is reserved for the terminator. For example, cwBuf 10 with a
            // 17-character text copies 9 characters. With "Refresh" it copies 7 characters and
            // stores 8 in the count field.
            int length = (int)cmdText.cwBuf - 1;
            if (text.Length < length)
              length = text.Length;
            if (length > 0)
            {
              // Offsets follow the OLECMDTEXT layout: the written-character count at byte 4 and
              // the UTF-16 characters from byte 12, each two bytes wide.
              Marshal.WriteInt32(pvaCommandText, 4, length + 1);
              IntPtr ptr = Marshal.StringToBSTR(text);
              for (int i = 0; i < length; i++)
                Marshal.WriteInt16(pvaCommandText, 12 + i * 2, Marshal.ReadInt16(ptr, i * 2));
              Marshal.WriteInt16(pvaCommandText, 12 + length * 2, 0);
              Marshal.FreeBSTR(ptr);
            }
          }
        }
      }
      catch (Exception e)
      {
        ServiceManager.HandleException(this, e);
      }
      return (int)Microsoft.VisualStudio.VSConstants.S_OK;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static int HandleListCommand(IListCommand command, IntPtr pvaIn, IntPtr pvaOut)
    {
      // && binds before ||, so this rejects a null command or the case where both pointers are
      // zero.
      if (command == null || pvaIn == IntPtr.Zero && pvaOut == IntPtr.Zero)
        return (int)Microsoft.VisualStudio.VSConstants.E_INVALIDARG;

      // When an input VARIANT is given, it takes priority, and the output VARIANT is only used
      // when pvaIn is zero.
      if (pvaIn != IntPtr.Zero)
      {
        NativeVariant att = (NativeVariant)Marshal.PtrToStructure(pvaIn, typeof(NativeVariant));
        if (att.VariantType == VT_BSTR)
        {
          string inValue = Marshal.PtrToStringBSTR(new IntPtr(att.Value));
          int i = 0;
          int cnt = command.Items.Length;
          // The search looks for an item whose text matches exactly. A match selects and invokes
          // that item and leaves i below cnt.
          while (i < cnt)
          {
            if (command.Items[i].Text == inValue)
            {
              command.SelectedIndex = i;
              command.Text = inValue;
              ServiceManager.Commands.InvokeCommand(command, null);
              break;
            }
            i++;
          }
          // Text with no matching item is still invoked as free text, and SelectedIndex keeps its
          // old value.
          if (i == cnt)
          {
            command.Text = inValue;
            ServiceManager.Commands.InvokeCommand(command, null);
          }
        }
        else if (att.VariantType == VT_I2 || att.VariantType == VT_I4)
        {
          // An integer VARIANT is taken directly as the new selected index.
          command.SelectedIndex = att.Value;
          ServiceManager.Commands.InvokeCommand(command, null);
        }
      }
      else
      {
        NativeVariant outValue = (NativeVariant)Marshal.PtrToStructure(pvaOut, typeof(NativeVariant));
        if (outValue.VariantType == VT_ARRAY)
        {
          // For an array request, a zero-based, one-dimensional array of BSTRs is built with one
          // element per item.
          int i = command.Items.Length;

          SafeArrayBound bound = new SafeArrayBound();
          IntPtr[] pArray = new IntPtr[1];
          bound.LowerBound = 0;
          bound.ElementCount = i;
          IntPtr boundPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SafeArrayBound)));
          // The bound is copied into unmanaged memory for the create call and freed as soon as
          // that call returns.
          Marshal.StructureToPtr(bound, boundPtr, true);
          IntPtr handleRes = UnsafeNativeMethods64.Safearray_Create(VT_BSTR, 1, boundPtr);
          Marshal.FreeHGlobal(boundPtr);
          int size = UnsafeNativeMethods64.SafeArray_GetElemSize(handleRes);
          // pArray[0] receives the address of the element data. Slot j lies at that address plus j
          // times the element size, and each slot gets a newly allocated BSTR.
          UnsafeNativeMethods64.SafeArrayAccessData(handleRes, pArray);
          for (int j = 0; j < i; j++)
          {
            // Element addresses are computed at the full pointer width.
            IntPtr ptr = new IntPtr(pArray[0].ToInt64() + ((long)j * size));
            Marshal.WriteIntPtr(ptr, Marshal.StringToBSTR(command.Items[j].Text));
          }
          UnsafeNativeMethods64.SafeArrayUnaccessData(handleRes);
          // The result VARIANT is tagged as an array of BSTR (0x2008) and written back over the
          // caller's structure.
          outValue.VariantType = VT_ARRAY | VT_BSTR;
          outValue.Value = (int)handleRes;
          Marshal.StructureToPtr(outValue, pvaOut, true);
        }
        else if (outValue.VariantType == VT_BSTR)
        {
          string value = null;
          // An empty list always returns an empty string. Otherwise the current Text is returned,
          // and when the selection is in range it moves to the first item whose text equals Text.
          // For example, items A and B with index 0 and Text "B" select index 1 and return "B".
          if (command.Items.Length != 0)
          {
            value = command.Text;
            if (command.SelectedIndex >= 0 && command.SelectedIndex < command.Items.Length)
            {
              int idx = Array.FindIndex(command.Items, item => (item.Text == value));
              if (idx > -1)
              {
                command.SelectedIndex = idx;
                value = command.Items[command.SelectedIndex].Text;
              }
            }
          }

          if (value == null)
            value = string.Empty;
          outValue.VariantType = VT_BSTR;
          outValue.Value = (int)Marshal.StringToBSTR(value);
          Marshal.StructureToPtr(outValue, pvaOut, true);
        }
      }
      return (int)Microsoft.VisualStudio.VSConstants.S_OK;
    }

    /// <summary>
    /// Defers command lookup until first use. The command is found by name and text through
    /// ServiceManager.Commands and then cached. A null result is not cached, so the next read looks
    /// it up again.
    /// </summary>
    private class ChainStub
    {
      private string _name;
      private string _text;
      private ICommand _command;

      [MethodImpl(MethodImplOptions.NoInlining)]
      public ChainStub(string name, string text)
      {
        _name = name;
        _text = text;
      }

      public ICommand Command
      {
        get
        {
          if (_command == null)
            _command = ServiceManager.Commands.FindCommand(_name, _text);
          return _command;
        }
      }
    }
  }
}
