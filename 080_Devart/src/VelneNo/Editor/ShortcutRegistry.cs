/*
 * Maps key strokes to editor commands through numbered modes, so that multi-key chords such as
 * Ctrl+K then N can be resolved. Each mode number owns a table from Keys to CommandBinding, and
 * mode -1 holds the bindings every mode falls back to. The constructor fills the default layout,
 * and the public Add/Remove methods edit it later. A caller keeps the current mode, passes it to
 * TryExecuteBinding with each key, and gets back the mode for the next key. This chains prefix
 * keys into second-key tables and then returns to mode 0.
 */
using System;
namespace VelneNo.Editor
{
	using System.Collections;
	using System.Windows.Forms;
	using VelneNo.Common;

	internal class ShortcutRegistry : ShortcutRegistryBase
	{
		/// <summary>
		/// Both fields must be assigned before AddCommands runs, because every Add* helper reads
		/// strokes and writes into keyToCommands.
		/// </summary>
		public ShortcutRegistry(SyntaxEditor editor)
		{
			this.editor = editor;
			strokes = new CommandTable(editor);
			
			keyToCommands = new Hashtable();
			
			AddCommands();
		}
		
		/// <summary>
		/// Creates a mode's inner table on its first binding. Assigning by indexer means a second
		/// binding for the same key and mode silently replaces the first instead of throwing. mode
		/// -1 is the shared fallback table; nextMode is the mode the caller moves to after the key
		/// fires.
		/// </summary>
		public void AddBinding(Keys key, Command command, ActionDelegate action, Object param, int mode, int nextMode)
		{
			Hashtable table = (Hashtable)keyToCommands[mode];
			
			if (table == null)
			{
				table = new Hashtable();
				keyToCommands.Add(mode, table);
			}
			
			table[key] = new CommandBinding(key, command, action, param, mode, nextMode);
		}
		
		/// <summary>
		/// Binds an action that receives param when invoked; no command is stored, so
		/// TryExecuteBinding takes the action branch.
		/// </summary>
		public void AddValueBinding(Keys key, ActionDelegate action, Object param, int mode, int nextMode)
		{
			AddBinding(key, null, action, param, mode, nextMode);
		}
			
		/// <summary>
		/// With a null command and no action this becomes a pure prefix: firing it runs nothing and
		/// only switches the caller to nextMode.
		/// </summary>
		public void AddModeBinding(Keys key, Command command, int mode, int nextMode)
		{
			AddBinding(key, command, null, null, mode, nextMode);
		}
		
		/// <summary>
		/// Registers in the fallback table (-1), so the action is reachable from any mode that does
		/// not shadow the key, and always leads back to mode 0.
		/// </summary>
		public void AddSelectionValueBinding(Keys key, ActionDelegate action, Object param)
		{
			AddBinding(key, null, action, param, -1, 0);
		}
		
		public void AddCommandBinding(Keys key, Command command)
		{
			AddBinding(key, command, null, null, -1, 0);
		}
		
		/// <summary>
		/// Mode 0 entries are looked up only while the caller is in mode 0; other modes do not fall
		/// back to mode 0, only to -1.
		/// </summary>
		public void AddDefaultValueBinding(Keys key, ActionDelegate action, Object param)
		{
			AddBinding(key, null, action, param, 0, 0);
		}
		
		public void AddDefaultCommandBinding(Keys key, Command command)
		{
			AddBinding(key, command, null, null, 0, 0);
		}
		
		/// <summary>
		/// Removes from the given mode's table only; if the same key exists in table -1, GetCommand
		/// will still find it through the fallback.
		/// </summary>
		public void RemoveBinding(Keys key, int mode)
		{
			Hashtable table = (Hashtable)keyToCommands[mode];
			
			if (table != null)
				table.Remove(key);
		}
			
		public void RemoveGlobalBinding(Keys key)
		{
			RemoveBinding(key, -1);
		}
		
		/// <summary>
		/// Drops every mode table, defaults included; AddCommands is private and called only from
		/// the constructor, so this class never re-adds them.
		/// </summary>
		public void ClearBindings()
		{
			keyToCommands.Clear();
		}
		
		/// <summary>
		/// Uses the same fallback as execution, so a key bound only in table -1 reports true for
		/// any mode.
		/// </summary>
		public bool HasBinding(Keys key, int mode)
		{
			return GetCommand(key, mode) != null;
		}
		
		/// <summary>
		/// Returns false and leaves mode untouched when neither the mode's table nor table -1 knows
		/// the key. A caller sitting in a prefix mode therefore stays there after an unbound key.
		/// </summary>
		public bool TryExecuteBinding(Keys key, ref Int32 mode)
		{
			CommandBinding cmd = GetCommand(key, mode);
			
			if (cmd != null)
			{
				// The recording is made before the handler runs, from the binding's own fields, so
				// a replay sees the same key, handlers, argument and mode values.
				if (editor.IsRecordingMacro())
					editor.MacroRecord(new SerializableCommandBinding(cmd.Key, cmd.CommandHandler, cmd.ActionHandler, cmd.Argument, cmd.Priority, cmd.Order));
			
				// A command takes precedence over an action. When both are null, as with prefix
				// bindings, nothing runs but the hit still counts and changes the mode.
				if (cmd.CommandHandler != null)
					cmd.CommandHandler();
				else if (cmd.ActionHandler != null)
					cmd.ActionHandler(cmd.Argument);

				// The caller's mode becomes the binding's Order, so the next key is looked up in
				// that mode's table. For example, Ctrl+K in mode 0 moves to 1, then N in table 1
				// runs Command25 and returns to 0.
				mode = cmd.Order;
				return true;
			}
			else
				return false;
		}
		
		/// <summary>
		/// Returns the same CommandTable instance the default bindings were built from, not a copy.
		/// </summary>
		public CommandTable GetCommands()
		{
			return strokes;
		}
		
		/// <summary>
		/// Counts first so the array can be sized exactly, then fills it in a second pass over the
		/// same tables. With no bindings it returns an empty array. Entry order follows Hashtable
		/// enumeration, which is unordered and mixes all modes.
		/// </summary>
		public CommandBinding[] GetAllEntries()
		{
			int count = 0;
			
			foreach (Hashtable table in keyToCommands.Values)
				count += table.Values.Count;
			
			CommandBinding[] result = new CommandBinding[count];
			int index = 0;
			
			foreach (Hashtable table in keyToCommands.Values)
			{
				foreach (CommandBinding cmd in table.Values)
				{
					// Each entry is a new CommandBinding built from the stored one's fields, so
					// callers get separate objects rather than the registry's own.
					result[index] = new CommandBinding(cmd.Key, cmd.CommandHandler, cmd.ActionHandler, cmd.Argument, cmd.Priority, cmd.Order);
					index++;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Looks in the mode's own table first and only then in table -1, so a mode entry shadows a
		/// fallback one. Ctrl+L in mode 1 yields Command56, while in mode 0 it falls through to the
		/// fallback Command81. A missing key in a Hashtable reads as null, which drives both
		/// checks.
		/// </summary>
		private CommandBinding GetCommand(Keys key, int mode)
		{
			CommandBinding cmd = null;
			
			Hashtable table = (Hashtable)keyToCommands[mode];
			
			if (table != null)
				cmd = (CommandBinding)table[key];
					
			if (cmd == null)
			{
				table = (Hashtable)keyToCommands[-1];
				
				if (table != null)
					cmd = (CommandBinding)table[key];
			}
				 
			return cmd;
		}
			
		/// <summary>
		/// The calls write into shared tables, so a later group would overwrite an earlier one for
		/// the same key and mode; keep this order in mind when moving bindings between groups.
		/// </summary>
		private void AddCommands()
		{
			AddInsertModeCommands();
			AddNormalModeCommands();
			AddCodeCompletionCommands();
			AddMoveCommands();
			AddSelectionCommands();
			AddOutliningCommands();
			AddMarkerCommands();
			AddSearchCommands();
			AddClipCommands();
			AddMacroCommands();
		}
		
		private void AddCodeCompletionCommands()
		{
			// Keys members are combined by bitwise OR, so a sum of button, Space and modifier
			// flags is just another integer key code; lookup matches that exact integer.
			AddCommandBinding(Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Alt, strokes.Command55);
			AddCommandBinding(Keys.Space | Keys.Control, strokes.Command55);
			AddCommandBinding(Keys.Space | Keys.Shift | Keys.Control, strokes.Command59);
			AddCommandBinding(Keys.Space | Keys.Shift | Keys.Control, strokes.Command59);
			AddModeBinding(Keys.L | Keys.Control, strokes.Command56, 1, 0);
			AddModeBinding(Keys.L, strokes.Command56, 1, 0);
			AddModeBinding(Keys.I | Keys.Control, strokes.Command57, 1, 0);
			AddModeBinding(Keys.I, strokes.Command57, 1, 0);
			AddModeBinding(Keys.X | Keys.Control, strokes.Command58, 1, 0);
			AddModeBinding(Keys.X, strokes.Command58, 1, 0);
		}
		
		/// <summary>
		/// Despite the group name these all go into the fallback table, so they apply in every mode
		/// unless a mode table binds the same key.
		/// </summary>
		private void AddInsertModeCommands()
		{
			AddCommandBinding(Keys.Delete, strokes.Command34);
			AddCommandBinding(Keys.Back, strokes.Command31);
			AddCommandBinding(Keys.Back | Keys.Shift, strokes.Command31);
			AddCommandBinding(Keys.Back | Keys.Control, strokes.Command32);
			AddCommandBinding(Keys.RButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Control, strokes.Command33);
			AddCommandBinding(Keys.Return, strokes.Command35);
			AddCommandBinding(Keys.LButton | Keys.MButton | Keys.Back | Keys.Control, strokes.Command78);
			AddCommandBinding(Keys.LButton | Keys.MButton | Keys.Back | Keys.Shift | Keys.Control, strokes.Command79);
			AddCommandBinding(Keys.LButton | Keys.MButton | Keys.Back | Keys.Shift, strokes.Command35);
			AddCommandBinding(Keys.Escape, strokes.Command36);
			AddCommandBinding(Keys.Tab, strokes.Command37);
			AddCommandBinding(Keys.LButton | Keys.Back | Keys.Shift, strokes.Command38);
			AddCommandBinding(Keys.Back | Keys.Alt, strokes.Command41);
			AddCommandBinding(Keys.Back | Keys.Shift | Keys.Alt, strokes.Command42);
			AddCommandBinding(Keys.Z | Keys.Control, strokes.Command41);
			AddCommandBinding(Keys.Z | Keys.Shift | Keys.Control, strokes.Command42);
			AddCommandBinding(Keys.Insert, strokes.Command39);
		}
		
		/// <summary>
		/// Fallback-table bindings for the T-based combinations, reachable from any mode.
		/// </summary>
		private void AddNormalModeCommands()
		{
			AddCommandBinding(Keys.T | Keys.Control, strokes.Command62);
			AddCommandBinding(Keys.T | Keys.Shift | Keys.Control, strokes.Command63);
			AddCommandBinding(Keys.T | Keys.Shift | Keys.Alt, strokes.Command64);
		}
		
		/// <summary>
		/// Ctrl+K (to mode 1) and Ctrl+B (to mode 5) are prefixes registered only in mode 0. The
		/// second key then picks a command either plain or with Ctrl. Ctrl+K twice runs Command24.
		/// </summary>
		private void AddMarkerCommands()
		{
			AddModeBinding(Keys.K | Keys.Control, null, 0, 1);
			AddModeBinding(Keys.B | Keys.Control, null, 0, 5);
			AddModeBinding(Keys.K | Keys.Control, strokes.Command24, 1, 0);
			AddModeBinding(Keys.N | Keys.Control, strokes.Command25, 1, 0);
			AddModeBinding(Keys.P | Keys.Control, strokes.Command26, 1, 0);
			AddModeBinding(Keys.N, strokes.Command25, 1, 0);
			AddModeBinding(Keys.P, strokes.Command26, 1, 0);
			AddModeBinding(Keys.K, strokes.Command24, 1, 0);
			AddModeBinding(Keys.N, strokes.Command25, 5, 0);
			AddModeBinding(Keys.N | Keys.Control, strokes.Command25, 5, 0);
			AddModeBinding(Keys.P, strokes.Command26, 5, 0);
			AddModeBinding(Keys.P | Keys.Control, strokes.Command26, 5, 0);
			// In mode 1 each of these passes its integer argument 0 to 9 to Action15, then returns
			// to mode 0.
			AddValueBinding(Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action15, 0, 1, 0);
			AddValueBinding(Keys.LButton | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action15, 1, 1, 0);
			AddValueBinding(Keys.RButton | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action15, 2, 1, 0);
			AddValueBinding(Keys.LButton | Keys.RButton | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action15, 3, 1, 0);
			AddValueBinding(Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action15, 4, 1, 0);
			AddValueBinding(Keys.LButton | Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action15, 5, 1, 0);
			AddValueBinding(Keys.RButton | Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action15, 6, 1, 0);
			AddValueBinding(Keys.LButton | Keys.RButton | Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action15, 7, 1, 0);
			AddValueBinding(Keys.Back | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action15, 8, 1, 0);
			AddValueBinding(Keys.LButton | Keys.Back | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action15, 9, 1, 0);
			// The plain digit keys give mode 1 a second way to reach the same Action15 arguments 0
			// to 9.
			AddValueBinding(Keys.D0, strokes.Action15, 0, 1, 0);
			AddValueBinding(Keys.D1, strokes.Action15, 1, 1, 0);
			AddValueBinding(Keys.D2, strokes.Action15, 2, 1, 0);
			AddValueBinding(Keys.D3, strokes.Action15, 3, 1, 0);
			AddValueBinding(Keys.D4, strokes.Action15, 4, 1, 0);
			AddValueBinding(Keys.D5, strokes.Action15, 5, 1, 0);
			AddValueBinding(Keys.D6, strokes.Action15, 6, 1, 0);
			AddValueBinding(Keys.D7, strokes.Action15, 7, 1, 0);
			AddValueBinding(Keys.D8, strokes.Action15, 8, 1, 0);
			AddValueBinding(Keys.D9, strokes.Action15, 9, 1, 0);
			// The same key codes placed in table -1 with Action16 act outside mode 1. Inside mode
			// 1 the mode-1 entries above shadow them and Action15 runs instead.
			AddSelectionValueBinding(Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action16, 0);
			AddSelectionValueBinding(Keys.LButton | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action16, 1);
			AddSelectionValueBinding(Keys.RButton | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action16, 2);
			AddSelectionValueBinding(Keys.LButton | Keys.RButton | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action16, 3);
			AddSelectionValueBinding(Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action16, 4);
			AddSelectionValueBinding(Keys.LButton | Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action16, 5);
			AddSelectionValueBinding(Keys.RButton | Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action16, 6);
			AddSelectionValueBinding(Keys.LButton | Keys.RButton | Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action16, 7);
			AddSelectionValueBinding(Keys.Back | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action16, 8);
			AddSelectionValueBinding(Keys.LButton | Keys.Back | Keys.ShiftKey | Keys.Space | Keys.Control, strokes.Action16, 9);
		}
		
		/// <summary>
		/// Arrow, paging, Home/End and Ctrl-combined movement keys, all in the fallback table.
		/// </summary>
		private void AddMoveCommands()
		{
			AddCommandBinding(Keys.Up, strokes.Command11);
			AddCommandBinding(Keys.Down, strokes.Command12);
			AddCommandBinding(Keys.Left, strokes.Command09);
			AddCommandBinding(Keys.Right, strokes.Command10);
			AddCommandBinding(Keys.Prior, strokes.Command15);
			AddCommandBinding(Keys.Next, strokes.Command16);
			AddCommandBinding(Keys.LButton | Keys.Space | Keys.Control, strokes.Command17);
			AddCommandBinding(Keys.RButton | Keys.Space | Keys.Control, strokes.Command18);
			AddCommandBinding(Keys.MButton | Keys.Space | Keys.Control, strokes.Command21);
			AddCommandBinding(Keys.LButton | Keys.RButton | Keys.Space | Keys.Control, strokes.Command22);
			AddCommandBinding(Keys.Home, strokes.Command19);
			AddCommandBinding(Keys.End, strokes.Command20);
			AddCommandBinding(Keys.LButton | Keys.MButton | Keys.Space | Keys.Control, strokes.Command13);
			AddCommandBinding(Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Control, strokes.Command14);
			AddCommandBinding(Keys.RButton | Keys.MButton | Keys.Space | Keys.Control, strokes.Command70);
			AddCommandBinding(Keys.Back | Keys.Space | Keys.Control, strokes.Command71);
			AddCommandBinding(Keys.OemCloseBrackets | Keys.Control, strokes.Command76);
			AddCommandBinding(Keys.OemCloseBrackets | Keys.Shift | Keys.Control, strokes.Command77);
		}
		
		/// <summary>
		/// Ctrl+M is a mode 0 prefix into mode 3, where Ctrl+L, Ctrl+M or Ctrl+O runs a command and
		/// returns to mode 0.
		/// </summary>
		private void AddOutliningCommands()
		{
			AddModeBinding(Keys.M | Keys.Control, null, 0, 3);
			AddModeBinding(Keys.L | Keys.Control, strokes.Command40, 3, 0);
			AddModeBinding(Keys.M | Keys.Control, strokes.Command28, 3, 0);
			AddModeBinding(Keys.O | Keys.Control, strokes.Command29, 3, 0);
		}
		
		/// <summary>
		/// F3 variants differ only by Shift/Ctrl modifiers and each maps to its own command in the
		/// fallback table.
		/// </summary>
		private void AddSearchCommands()
		{
			AddCommandBinding(Keys.F | Keys.Control, strokes.Command43);
			AddCommandBinding(Keys.F3, strokes.Command44);
			AddCommandBinding(Keys.F3 | Keys.Control, strokes.Command46);
			AddCommandBinding(Keys.F3 | Keys.Shift, strokes.Command45);
			AddCommandBinding(Keys.F3 | Keys.Shift | Keys.Control, strokes.Command47);
			AddCommandBinding(Keys.H | Keys.Control, strokes.Command48);
			AddCommandBinding(Keys.G | Keys.Control, strokes.Command49);
			AddCommandBinding(Keys.I | Keys.Control, strokes.Command50);
			AddCommandBinding(Keys.I | Keys.Shift | Keys.Control, strokes.Command51);
			
			// Alt+F3 enters mode 2, where a single unmodified letter (H, C, R, B, W) runs one
			// command and returns to mode 0.
			AddModeBinding(Keys.F3 | Keys.Alt, null, 0, 2);
			AddModeBinding(Keys.H, strokes.Command65, 2, 0);
			AddModeBinding(Keys.C, strokes.Command66, 2, 0);
			AddModeBinding(Keys.R, strokes.Command67, 2, 0);
			AddModeBinding(Keys.B, strokes.Command68, 2, 0);
			AddModeBinding(Keys.W, strokes.Command69, 2, 0);
		}
		
		/// <summary>
		/// Copy, cut and paste each have two key combinations bound to the same command. Ctrl+L and
		/// Ctrl+Shift+L in table -1 are shadowed in modes 1 and 3 by those modes' own Ctrl+L.
		/// </summary>
		private void AddClipCommands()
		{
			AddCommandBinding(Keys.C | Keys.Control, strokes.Command53);
			AddCommandBinding(Keys.LButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Control, strokes.Command53);
			AddCommandBinding(Keys.X | Keys.Control, strokes.Command52);
			AddCommandBinding(Keys.RButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Shift, strokes.Command52);
			AddCommandBinding(Keys.V | Keys.Control, strokes.Command54);
			AddCommandBinding(Keys.LButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Shift, strokes.Command54);
			AddCommandBinding(Keys.L | Keys.Control, strokes.Command81);
			AddCommandBinding(Keys.L | Keys.Shift | Keys.Control, strokes.Command82);
		}
		
		/// <summary>
		/// Ctrl+Shift+R and Ctrl+Shift+P run Command83 and Command84 from any mode.
		/// </summary>
		private void AddMacroCommands()
		{
			AddCommandBinding(Keys.R | Keys.Shift | Keys.Control, strokes.Command83);
			AddCommandBinding(Keys.P | Keys.Shift | Keys.Control, strokes.Command84);
		}
		
		/// <summary>
		/// Ctrl+E enters mode 6, where C or U, with or without Ctrl, runs Command07 or Command08.
		/// </summary>
		private void AddSelectionCommands()
		{
			AddModeBinding(Keys.E | Keys.Control, null, 0, 6);
			
			// Each selection action receives SelectionType.Stream here; the Alt-modified set below
			// passes SelectionType.Block to the same actions.
			AddSelectionValueBinding(Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift, strokes.Action03, SelectionType.Stream);
			AddSelectionValueBinding(Keys.Back | Keys.Space | Keys.Shift, strokes.Action04, SelectionType.Stream);
			AddSelectionValueBinding(Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift, strokes.Action01, SelectionType.Stream);
			AddSelectionValueBinding(Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift, strokes.Action02, SelectionType.Stream);
			AddSelectionValueBinding(Keys.LButton | Keys.Space | Keys.Shift, strokes.Action07, SelectionType.Stream);
			AddSelectionValueBinding(Keys.RButton | Keys.Space | Keys.Shift, strokes.Action08, SelectionType.Stream);
			AddSelectionValueBinding(Keys.LButton | Keys.Space | Keys.Shift | Keys.Control, strokes.Action09, SelectionType.Stream);
			AddSelectionValueBinding(Keys.RButton | Keys.Space | Keys.Shift | Keys.Control, strokes.Action10, SelectionType.Stream);
			AddSelectionValueBinding(Keys.MButton | Keys.Space | Keys.Shift | Keys.Control, strokes.Action13, SelectionType.Stream);
			AddSelectionValueBinding(Keys.LButton | Keys.RButton | Keys.Space | Keys.Shift | Keys.Control, strokes.Action14, SelectionType.Stream);
			AddSelectionValueBinding(Keys.MButton | Keys.Space | Keys.Shift, strokes.Action11, SelectionType.Stream);
			AddSelectionValueBinding(Keys.LButton | Keys.RButton | Keys.Space | Keys.Shift, strokes.Action12, SelectionType.Stream);
			AddSelectionValueBinding(Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control, strokes.Action05, SelectionType.Stream);
			AddSelectionValueBinding(Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control, strokes.Action06, SelectionType.Stream);
			
			AddCommandBinding(Keys.W | Keys.Control, strokes.Command80);
			AddCommandBinding(Keys.A | Keys.Control, strokes.Command23);
			AddCommandBinding(Keys.Q | Keys.Control, strokes.Command01);
			AddCommandBinding(Keys.Q | Keys.Shift | Keys.Control, strokes.Command02);
			AddCommandBinding(Keys.U | Keys.Control, strokes.Command03);
			AddCommandBinding(Keys.U | Keys.Shift | Keys.Control, strokes.Command04);
			AddCommandBinding(Keys.C | Keys.Shift | Keys.Control, strokes.Command05);
			
			// These extend mode 1, the Ctrl+K prefix, and take precedence there over the fallback
			// Ctrl+C and Ctrl+U bindings above.
			AddModeBinding(Keys.OemPipe | Keys.Control, strokes.Command06, 1, 0);
			AddModeBinding(Keys.C | Keys.Control, strokes.Command07, 1, 0);
			AddModeBinding(Keys.U | Keys.Control, strokes.Command08, 1, 0);
			AddModeBinding(Keys.C, strokes.Command07, 6, 0);
			AddModeBinding(Keys.C, strokes.Command07, 6, 0);
			AddModeBinding(Keys.C | Keys.Control, strokes.Command07, 6, 0);
			AddModeBinding(Keys.U, strokes.Command08, 6, 0);
			AddModeBinding(Keys.U | Keys.Control, strokes.Command08, 6, 0);
			
			// Same action list as the Stream group with Alt added to each key, so the argument
			// alone decides block versus stream.
			AddSelectionValueBinding(Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Alt, strokes.Action03, SelectionType.Block);
			AddSelectionValueBinding(Keys.Back | Keys.Space | Keys.Shift | Keys.Alt, strokes.Action04, SelectionType.Block);
			AddSelectionValueBinding(Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Alt, strokes.Action01, SelectionType.Block);
			AddSelectionValueBinding(Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Alt, strokes.Action02, SelectionType.Block);
			AddSelectionValueBinding(Keys.LButton | Keys.Space | Keys.Shift | Keys.Alt, strokes.Action07, SelectionType.Block);
			AddSelectionValueBinding(Keys.RButton | Keys.Space | Keys.Shift | Keys.Alt, strokes.Action08, SelectionType.Block);
			AddSelectionValueBinding(Keys.MButton | Keys.Space | Keys.Shift | Keys.Control | Keys.Alt, strokes.Action13, SelectionType.Block);
			AddSelectionValueBinding(Keys.LButton | Keys.RButton | Keys.Space | Keys.Shift | Keys.Control | Keys.Alt, strokes.Action14, SelectionType.Block);
			AddSelectionValueBinding(Keys.MButton | Keys.Space | Keys.Shift | Keys.Alt, strokes.Action11, SelectionType.Block);
			AddSelectionValueBinding(Keys.LButton | Keys.RButton | Keys.Space | Keys.Shift | Keys.Alt, strokes.Action12, SelectionType.Block);
			AddSelectionValueBinding(Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control | Keys.Alt, strokes.Action05, SelectionType.Block);
			AddSelectionValueBinding(Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift | Keys.Control | Keys.Alt, strokes.Action06, SelectionType.Block);
			AddSelectionValueBinding(Keys.LButton | Keys.Space | Keys.Shift | Keys.Control | Keys.Alt, strokes.Action09, SelectionType.Block);
			AddSelectionValueBinding(Keys.RButton | Keys.Space | Keys.Shift | Keys.Control | Keys.Alt, strokes.Action10, SelectionType.Block);
			
			// Ctrl+R enters mode 4, which has only Ctrl+P. Ctrl+F and Ctrl+D below belong to mode
			// 1 and shadow the fallback Ctrl+F there.
			AddModeBinding(Keys.R | Keys.Control, null, 0, 4);
			AddModeBinding(Keys.P | Keys.Control, strokes.Command30, 4, 0);
			AddModeBinding(Keys.F | Keys.Control, strokes.Command60, 1, 0);
			AddModeBinding(Keys.D | Keys.Control, strokes.Command61, 1, 0);
		}


		/// <summary>
		/// Source of every command and action delegate bound in this class; built once from the
		/// editor in the constructor.
		/// </summary>
		private CommandTable strokes;
		private SyntaxEditor editor;
		/// <summary>
		/// Outer table keyed by boxed int mode, holding inner Hashtables keyed by Keys with
		/// CommandBinding values.
		/// </summary>
		private Hashtable keyToCommands;
		
		/// <summary>
		/// Values 1 through 6 match the numeric mode ids passed to the binding methods above.
		/// </summary>
		private enum ShortcutLevel : int
		{
			Level1 = 1,
			Level2 = 2,
			Level3 = 3,
			Level4 = 4,
			Level5 = 5,
			Level6 = 6,
		}
	}
}
