/*
 * Maps OLE command IDs (group GUID plus number) to commands registered by name and group, and
 * answers the shell's QueryStatus and Exec calls for them. AddCommand stores a LazyCommand per ID,
 * and GetCommand resolves it on first use through ServiceManager.Commands.FindCommand. QueryStatus
 * and Exec try up to three targets in turn and stop at the first that accepts: the caller's
 * primary target, then the secondary target, then the one a returns for the command's group. When
 * neither target is given they use the registry's own UpdateCommand or InvokeCommand instead. List
 * commands take a separate Exec path that moves text and selection through the in and out variant
 * pointers.
 */
using Devart.Shell;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

internal sealed class CommandService : CommandRegistry, IVsCommandService
{
    /// <summary>
    /// Keyed by CommandID, whose equality compares both group GUID and number; values are
    /// LazyCommand instances created by AddCommand.
    /// </summary>
    private Hashtable commands;

    /// <summary>
    /// Returns null both when the ID was never added and when resolution finds no command, so
    /// callers treat both cases as an unknown command.
    /// </summary>
    private ICommand GetCommand(ref Guid groupId, int commandId)
    {
        LazyCommand lazyCommand = commands[new CommandID(groupId, commandId)] as LazyCommand;
        if (lazyCommand == null)
        {
            return null;
        }
        return lazyCommand.Resolve();
    }

    /// <summary>
    /// A second registration for the same group and number returns false and leaves the first name
    /// and group in place; nothing is resolved until the command is first queried or executed.
    /// </summary>
    public bool AddCommand(Guid groupId, int commandId, string commandName, string commandGroup)
    {
        CommandID key = new CommandID(groupId, commandId);
        if (commands[key] != null)
        {
            return false;
        }
        commands.Add(key, new LazyCommand(commandName, commandGroup));
        return true;
    }

    public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut, ICommandTarget commandTarget, ICommandTarget secondaryTarget)
    {
        try
        {
            // An unregistered or unresolvable ID returns the same error code that an Unknown
            // status produces further down.
            ICommand command = this.GetCommand(ref pguidCmdGroup, (int)nCmdID);
            if (command == null)
            {
                return -2147221244;
            }
            // List commands bypass the target chain entirely; ExecListCommand reads or writes
            // their text and selection through pvaIn and pvaOut.
            IListCommand listCommand = command as IListCommand;
            if (listCommand != null)
            {
                return ExecListCommand(listCommand, pvaIn, pvaOut);
            }
            // Starting from Unsupported means that if targets are given but none of them, nor the
            // group fallback, exists, the result is Unsupported.
            CommandStatus status = CommandStatus.Unsupported;
            if (commandTarget == null && secondaryTarget == null)
            {
                status = InvokeCommand(command, null);
            }
            else
            {
                // Each target is first asked to update the command and is invoked only when the
                // update is Accepted and the command is then Enabled. An Accepted update on a
                // disabled command keeps status Accepted, so the chain stops and Exec returns 0
                // without invoking anything.
                if (commandTarget != null)
                {
                    status = commandTarget.UpdateCommand(command, null);
                    if ((status == CommandStatus.Accepted) && command.Enabled)
                    {
                        status = commandTarget.InvokeCommand(command, null);
                    }
                }
                if (status != CommandStatus.Accepted)
                {
                    if (secondaryTarget != null)
                    {
                        status = secondaryTarget.UpdateCommand(command, null);
                        if ((status == CommandStatus.Accepted) && command.Enabled)
                        {
                            status = secondaryTarget.InvokeCommand(command, null);
                        }
                    }
                }
                if (status != CommandStatus.Accepted)
                {
                    // Last fallback is the target a gives for the command's group; Exec passes
                    // true here where QueryStatus passes false, and the local commandTarget is
                    // reused to hold it.
                    commandTarget = this.a(command.Group, true);
                    if (commandTarget != null)
                    {
                        status = commandTarget.UpdateCommand(command, null);
                        if ((status == CommandStatus.Accepted) && command.Enabled)
                        {
                            status = commandTarget.InvokeCommand(command, null);
                        }
                    }
                }
            }
            // Unknown maps to the same code as a missing command, Unsupported to its own code, any
            // other non-Accepted value to a general failure code, and Accepted to 0.
            if (status == CommandStatus.Unknown)
            {
                return -2147221244;
            }
            if (status == CommandStatus.Unsupported)
            {
                return -2147221248;
            }
            if (status != CommandStatus.Accepted)
            {
                return -2147467259;
            }
            return 0;
        }
        catch (Exception exception)
        {
            // Exceptions from resolution or from any target go to ServiceManager.HandleException,
            // and the call still returns 0, the same value as success.
            ServiceManager.HandleException(this, exception);
            return 0;
        }
    }

    public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText, ICommandTarget commandTarget, ICommandTarget secondaryTarget)
    {
        try
        {
            // Only single-command queries are handled; any other count returns an error code
            // before prgCmds is read.
            if (cCmds != 1)
            {
                return -2147024809;
            }
            ICommand command = this.GetCommand(ref pguidCmdGroup, (int)prgCmds[0].cmdID);
            if (command == null)
            {
                return -2147221244;
            }
            IListCommand listCommand = command as IListCommand;
            if (listCommand != null)
            {
                // When FillItems is still set from an earlier query, Clear is called before the
                // flag is set again, so the targets below update the list after that clear.
                if (listCommand.FillItems)
                {
                    listCommand.Clear();
                }
                listCommand.FillItems = true;
            }
            CommandStatus status = CommandStatus.Unsupported;
            if (commandTarget == null && secondaryTarget == null)
            {
                status = UpdateCommand(command, null);
            }
            else
            {
                // This is the same three-step chain as Exec, but only UpdateCommand is called, and
                // a receives false.
                if (commandTarget != null)
                {
                    status = commandTarget.UpdateCommand(command, null);
                }
                if (status != CommandStatus.Accepted)
                {
                    if (secondaryTarget != null)
                    {
                        status = secondaryTarget.UpdateCommand(command, null);
                    }
                }
                if (status != CommandStatus.Accepted)
                {
                    commandTarget = this.a(command.Group, false);
                    if (commandTarget != null)
                    {
                        status = commandTarget.UpdateCommand(command, null);
                    }
                }
            }
            // After the targets have updated the list, Text follows the selection. An empty list
            // clears it, and a selection inside the range copies that item's text. An out-of-range
            // selection such as -1 leaves Text as the targets set it. Example: three items with
            // SelectedIndex 1 set Text to Items[1].Text.
            if (listCommand != null)
            {
                if (listCommand.Items.Length == 0)
                {
                    listCommand.Text = string.Empty;
                }
                else if (listCommand.SelectedIndex > -1 && listCommand.SelectedIndex < listCommand.Items.Length)
                {
                    listCommand.Text = listCommand.Items[listCommand.SelectedIndex].Text;
                }
            }
            // The status mapping is the same as in Exec; prgCmds is written only for Accepted.
            if (status == CommandStatus.Unknown)
            {
                return -2147221244;
            }
            if (status == CommandStatus.Unsupported)
            {
                return -2147221248;
            }
            if (status != CommandStatus.Accepted)
            {
                return -2147467259;
            }
            // SUPPORTED is set unconditionally for an accepted command, replacing whatever cmdf
            // held. ENABLED, LATCHED and INVISIBLE are then ORed on from Enabled, Checked and not
            // Visible.
            prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
            if (command.Enabled)
            {
                prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
            }
            if (command.Checked)
            {
                prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_LATCHED;
            }
            if (!command.Visible)
            {
                prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_INVISIBLE;
            }
            // Text is written only when the caller supplied an OLECMDTEXT buffer whose cmdtextf
            // equals 1; a null command Text leaves the buffer untouched.
            if (pCmdText != IntPtr.Zero)
            {
                OLECMDTEXT olecmdtext = (OLECMDTEXT)Marshal.PtrToStructure(pCmdText, typeof(OLECMDTEXT));
                if (olecmdtext.cmdtextf == 1 && command.Text != null)
                {
                    string str = command.Text;
                    // num2 is the number of characters to copy: the buffer size cwBuf minus one
                    // for the terminator, capped at the text length. Example: cwBuf 10 with a
                    // 15-character Text gives 9, and cwBuf 10 with Text "Open" gives 4. A cwBuf of
                    // 0 or 1, or empty text, gives num2 <= 0, and nothing is written.
                    int num2 = (int)olecmdtext.cwBuf - 1;
                    if (str.Length < num2)
                    {
                        num2 = str.Length;
                    }
                    if (num2 > 0)
                    {
                        // Offsets follow the OLECMDTEXT layout. cwActual at offset 4 receives the
                        // count including the terminator (5 for "Open"). The UTF-16 characters
                        // start at offset 12, 2 bytes each, and a zero follows the last one.
                        Marshal.WriteInt32(pCmdText, 4, num2 + 1);
                        // The text is copied through a temporary BSTR, which is freed once its
                        // characters are copied.
                        IntPtr ptr = Marshal.StringToBSTR(str);
                        for (int i = 0; i < num2; i++)
                        {
                            Marshal.WriteInt16(pCmdText, 12 + (i * 2), Marshal.ReadInt16(ptr, i * 2));
                        }
                        Marshal.WriteInt16(pCmdText, 12 + (num2 * 2), 0);
                        Marshal.FreeBSTR(ptr);
                    }
                }
            }
            return 0;
        }
        catch (Exception exception)
        {
            ServiceManager.HandleException(this, exception);
            return 0;
        }
    }

    /// <summary>
    /// Returns an error code only when the command is null or both pointers are zero, and 0 in
    /// every other branch. A non-zero pvaIn carries a value in. Otherwise pvaOut is filled, with
    /// every item's text when its tag is 0x2000 or with the current text when its tag is 8.
    /// </summary>
    private static int ExecListCommand(IListCommand listCommand, IntPtr pvaIn, IntPtr pvaOut)
    {
        if ((listCommand == null) || ((pvaIn == IntPtr.Zero) && (pvaOut == IntPtr.Zero)))
        {
            return -2147024809;
        }
        if (pvaIn != IntPtr.Zero)
        {
            h9 structure = (h9)Marshal.PtrToStructure(pvaIn, typeof(h9));
            // The tag in structure.b selects the handling: 8 is read as a string pointer in f, 2
            // or 3 as an index in f, and any other tag does nothing and still returns 0.
            if (structure.b == 8)
            {
                string str2 = Marshal.PtrToStringBSTR(new IntPtr(structure.f));
                int num3 = listCommand.Items.Length;
                int i;
                // A string equal to an item's text selects that item and invokes the command
                // through ServiceManager.Commands; the first match wins. Example: items A, B, B
                // with input B select index 1.
                for (i = 0; i < num3; i++)
                {
                    if (listCommand.Items[i].Text == str2)
                    {
                        listCommand.SelectedIndex = i;
                        listCommand.Text = str2;
                        ((ICommandTarget)ServiceManager.Commands).InvokeCommand(listCommand, null);
                        break;
                    }
                }
                // If the loop ran to num3 without a match, the string is kept as free text with
                // SelectedIndex unchanged, and the command is still invoked.
                if (i == num3)
                {
                    listCommand.Text = str2;
                    ((ICommandTarget)ServiceManager.Commands).InvokeCommand(listCommand, null);
                }
                return 0;
            }
            if ((structure.b == 2) || (structure.b == 3))
            {
                // The index from f is stored without a range check.
                listCommand.SelectedIndex = structure.f;
                ((ICommandTarget)ServiceManager.Commands).InvokeCommand(listCommand, null);
            }
            return 0;
        }
        h9 variant = (h9)Marshal.PtrToStructure(pvaOut, typeof(h9));
        // For tag 0x2000, a one-dimensional array with one element per item is created through ga.
        // Each item's text becomes a new string whose pointer is written at the data base plus j
        // times the element size. The variant is then written back with tag 0x2008 and the array
        // in f; with no items the array has zero elements.
        if (variant.b == 0x2000)
        {
            IntPtr safeArray;
            i5 bound;
            bound.b = listCommand.Items.Length;
            bound.c = 0;
            int length = listCommand.Items.Length;
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(i5)));
            Marshal.StructureToPtr(bound, ptr, true);
            safeArray = ga.SafeArrayCreate(8, 1, ptr);
            Marshal.FreeHGlobal(ptr);
            int num4 = ga.SafeArrayGetElemsize(safeArray);
            IntPtr[] pvData = new IntPtr[1];
            ga.SafeArrayAccessData(safeArray, pvData);
            for (int j = 0; j < length; j++)
            {
                Marshal.WriteIntPtr(new IntPtr(((int)pvData[0]) + (j * num4)), Marshal.StringToBSTR(listCommand.Items[j].Text));
            }
            ga.SafeArrayUnaccessData(safeArray);
            variant.b = 0x2008;
            variant.f = (int)safeArray;
            Marshal.StructureToPtr(variant, pvaOut, true);
            return 0;
        }
        if (variant.b == 8)
        {
            // Tag 8 asks for the current text. With items present and SelectedIndex in range, the
            // selection first moves to the first item whose text equals Text, and that item's text
            // is reported. Example: items A, B with SelectedIndex 0 and Text B move to index 1 and
            // report B, while Text C keeps index 0 and reports A.
            ListItemMatcher matcher = new ListItemMatcher();
            matcher.text = null;
            if (listCommand.Items.Length != 0)
            {
                matcher.text = listCommand.Text;
                if ((listCommand.SelectedIndex >= 0) && (listCommand.SelectedIndex < listCommand.Items.Length))
                {
                    int num6 = Array.FindIndex<IListCommandItem>(listCommand.Items, new Predicate<IListCommandItem>(matcher.MatchesText));
                    if (num6 > -1)
                    {
                        listCommand.SelectedIndex = num6;
                    }
                    matcher.text = listCommand.Items[listCommand.SelectedIndex].Text;
                }
            }
            // With no items, or a null Text and an out-of-range selection, an empty string is
            // reported instead of null.
            if (matcher.text == null)
            {
                matcher.text = string.Empty;
            }
            variant.b = 8;
            // A newly allocated string is written into pvaOut with tag 8.
            variant.f = (int)Marshal.StringToBSTR(matcher.text);
            Marshal.StructureToPtr(variant, pvaOut, true);
            return 0;
        }
        return 0;
    }

    public CommandService()
    {
        this.commands = new Hashtable();
    }

    /// <summary>
    /// Holds the name and group given to AddCommand and resolves the command on the first Resolve.
    /// A found command is cached, but a null result is not, so FindCommand is tried again on every
    /// later call until it succeeds.
    /// </summary>
    private class LazyCommand
    {
        private string name;

        private string group;

        private ICommand command;

        public LazyCommand(string name, string group)
        {
            this.name = name;
            this.group = group;
        }

        public ICommand Resolve()
        {
            if (this.command == null)
            {
                this.command = ServiceManager.Commands.FindCommand(this.name, this.group);
            }
            return this.command;
        }
    }

    /// <summary>
    /// Carries the text used by MatchesText, the predicate Array.FindIndex calls in
    /// ExecListCommand; the == comparison is ordinal and case-sensitive.
    /// </summary>
    private sealed class ListItemMatcher
    {
        public string text;

        internal bool MatchesText(IListCommandItem item)
        {
            return item.Text == this.text;
        }
    }
}
