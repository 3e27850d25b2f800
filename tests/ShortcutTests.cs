using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // The shell's keyboard shortcuts (071 ShortcutManager, ShortcutScheme, ShortcutContext, ShortcutTableEntry)
  // without a window: a key mapping read from XML as a scheme file is, and the key text of menus and prompts.
  public class ShortcutTests
  {
    static object Call(object o, string method, params object[] args)
    {
      return o.GetType().GetMethod(method).Invoke(o, args);
    }

    static string KeyText(Keys key, bool forUser)
    {
      return (string)typeof(IOptionGroup).Assembly.GetType("Devart.Shell.ShortcutTableEntry", true).GetMethod("KeyToString").Invoke(null, new object[] { key, forUser });
    }

    // A context's keys are the ones of its table, then of the tables it inherits (nearest first); a
    // first key of a two-key chord waits for the second; an entry of an unknown command is dropped.
    [Fact]
    public void AKeyMappingBindsKeysAndChordsAndAContextOverridesWhatItInherits()
    {
      var commands = (ICommandService)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.CommandService", true), true);
      commands.RegisterCommandGroup("Standard", Guid.Empty);
      ICommand save = commands.AddCommand("Save", "Standard", "File", "Save", null, -1, CommandBehaviour.None);
      ICommand saveAll = commands.AddCommand("SaveAll", "Standard", "File", "Save All", null, -1, CommandBehaviour.None);
      ICommand comment = commands.AddCommand("Comment", "Standard", "Edit", "Comment", null, -1, CommandBehaviour.None);
      ICommand format = commands.AddCommand("Format", "Standard", "Edit", "Format", null, -1, CommandBehaviour.None);
      commands.AddCommand("Find", "Standard", "Edit", "Find", null, -1, CommandBehaviour.None);
      ServiceManager.AddService(typeof(ICommandService).GUID, commands);

      var manager = (IShortcutManager)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.ShortcutManager", true), true);
      IShortcutContext global = manager.Contexts.Add("Global", "Global", null);
      IShortcutContext text = manager.Contexts.Add("TextEditor", "Text Editor", "Global");
      text.InheritedContext = global;
      ((IList)manager.Schemes).Add(Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.ShortcutScheme", true),
        BindingFlags.Instance | BindingFlags.Public, null, new object[] { manager }, null));
      const string mapping = @"<KeyMapping Version='1.0'>
        <ShortcutTable ContextName='Global'>
          <Shortcut Name='Save' Group='Standard' FirstKey='Control+S' />
          <Shortcut Name='Gone' Group='Standard' FirstKey='Control+G' />
          <Shortcut Name='SaveAll' Group='Standard' FirstKey='Control+Shift+S' />
          <Shortcut Name='Find' Group='Standard' FirstKey='Control+F' />
          <Shortcut Name='Comment' Group='Standard' FirstKey='Control+K' SecondKey='Control+C' />
        </ShortcutTable>
        <ShortcutTable ContextName='TextEditor'>
          <Shortcut Name='Format' Group='Standard' FirstKey='Control+F' />
          <Shortcut Name='Format' Group='Standard' FirstKey='Control+K' SecondKey='Control+D' />
        </ShortcutTable>
      </KeyMapping>";
      using (XmlReader reader = XmlReader.Create(new StringReader(mapping)))
      {
        reader.MoveToContent();
        Call(manager, "LoadFromXml", reader);
      }
      // What setting the active scheme does after loading it.
      Call(global, "RebuildShortcutIndexes");
      Call(text, "RebuildShortcutIndexes");

      Func<IShortcutContext, Shortcut, object[]> first = (context, key) =>
      {
        var args = new object[] { key, false };
        return new[] { Call(context, "ProcessFirstKey", args), args[1] };
      };
      Assert.Equal(new object[] { saveAll, false }, first(global, Shortcut.CtrlShiftS));
      Assert.Equal(new object[] { null, false }, first(global, Shortcut.CtrlG));
      Assert.Equal(new object[] { null, true }, first(global, Shortcut.CtrlK));
      Assert.Same(comment, Call(global, "ProcesSecondKey", Shortcut.CtrlK, Shortcut.CtrlC));
      Assert.Null(Call(global, "ProcesSecondKey", Shortcut.CtrlK, Shortcut.CtrlD));

      Assert.Equal(new object[] { format, false }, first(text, Shortcut.CtrlF));
      Assert.Equal(new object[] { save, false }, first(text, Shortcut.CtrlS));
      Assert.Same(format, Call(text, "ProcesSecondKey", Shortcut.CtrlK, Shortcut.CtrlD));
      Assert.Same(comment, Call(text, "ProcesSecondKey", Shortcut.CtrlK, Shortcut.CtrlC));
    }

    // Binding a chord drops a single-key shortcut on its first key (ShortcutScheme.AssignCommandShortcut, as
    // the keyboard options page assigns): the dropped key is no longer the command's entry, which the menus
    // show beside the command.
    [Fact]
    public void AKeyDroppedForAChordIsNoLongerItsCommandsEntry()
    {
      Guid[] ids = { typeof(ICommandService).GUID };
      ServiceInfo[] saved = ServiceRegistrations.Save(ids);
      try
      {
        var commands = (ICommandService)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.CommandService", true), true);
        commands.RegisterCommandGroup("Standard", Guid.Empty);
        ICommand save = commands.AddCommand("Save", "Standard", "File", "Save", null, -1, CommandBehaviour.None);
        ICommand comment = commands.AddCommand("Comment", "Standard", "Edit", "Comment", null, -1, CommandBehaviour.None);
        ServiceManager.AddService(typeof(ICommandService).GUID, commands);
        var manager = (IShortcutManager)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.ShortcutManager", true), true);
        manager.Contexts.Add("Global", "Global", null);
        ((IList)manager.Schemes).Add(Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.ShortcutScheme", true),
          BindingFlags.Instance | BindingFlags.Public, null, new object[] { manager }, null));
        using (XmlReader reader = XmlReader.Create(new StringReader("<KeyMapping Version='1.0'><ShortcutTable ContextName='Global'>"
          + "<Shortcut Name='Save' Group='Standard' FirstKey='Control+K' /></ShortcutTable></KeyMapping>")))
        {
          reader.MoveToContent();
          Call(manager, "LoadFromXml", reader);
        }

        IShortcutScheme scheme = manager.Schemes[0];
        scheme.AssignCommandShortcut("Comment", "Standard", "Global", Shortcut.CtrlK, Shortcut.CtrlC);
        IShortcutTable table = scheme.ShortcutTables["Global"];
        Assert.Equal(1, table.Count);
        Assert.Null(table.FindEntry(save));
        Assert.Same(comment, table.FindEntry(comment).Command);
      }
      finally
      {
        ServiceRegistrations.Restore(ids, saved);
      }
    }

    // The stored form (KeyToString(key, false), what a scheme file holds) names the modifiers in the
    // order Control, Shift, Alt and reads back as the same key; the form shown to the user writes the
    // punctuation keys as their characters, a minus after a space.
    [Fact]
    public void AShortcutsKeyTextIsStoredInOneModifierOrderAndShownWithPunctuation()
    {
      Assert.Equal("Control+Shift+Alt+K", KeyText(Keys.Alt | Keys.Shift | Keys.Control | Keys.K, false));
      Assert.Equal(Keys.Alt | Keys.Shift | Keys.Control | Keys.K, new KeysConverter().ConvertFromString("Control+Shift+Alt+K"));
      Assert.Equal("Alt+F4", KeyText(Keys.Alt | Keys.F4, false));
      Assert.Equal("Delete", KeyText(Keys.Delete, false));

      Assert.Equal("Ctrl+,", KeyText(Keys.Control | Keys.Oemcomma, true));
      Assert.Equal("Ctrl+ -", KeyText(Keys.Control | Keys.OemMinus, true));
      Assert.Equal("Ctrl+Shift+/", KeyText(Keys.Shift | Keys.Control | Keys.OemQuestion, true));
      Assert.Equal("Ctrl+Shift+K", KeyText(Keys.Shift | Keys.Control | Keys.K, true));
    }

    // The shell's keyboard hook (IKeyboardProcessor, as the hook procedure calls it): a key whose command its target
    // takes goes no further, so it is not also typed into the focused editor; a key that no shortcut binds, and a
    // key whose command no target takes, go on to the control.
    [Fact]
    public void AKeyWhoseCommandIsTakenIsSwallowedAndOtherKeysGoOnToTheControl()
    {
      Guid[] ids = { typeof(ICommandService).GUID, typeof(ICommandBarService).GUID };
      ServiceInfo[] saved = ServiceRegistrations.Save(ids);
      try
      {
        var commands = (ICommandService)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.CommandService", true), true);
        commands.RegisterCommandGroup("Standard", Guid.Empty);
        ICommand findNext = commands.AddCommand("FindNext", "Standard", "Edit", "Find Next", null, -1, CommandBehaviour.None);
        ServiceManager.AddService(typeof(ICommandService).GUID, commands);
        ServiceManager.AddService(typeof(ICommandBarService).GUID, Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.Studio.StudioCommandBarService", true), true));
        var manager = (IShortcutManager)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.ShortcutManager", true), true);
        IShortcutContext global = manager.Contexts.Add("Global", "Global", null);
        manager.GetType().GetField("globalContext", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, global); // as Initialize finds it
        ((IList)manager.Schemes).Add(Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("Devart.Shell.ShortcutScheme", true),
          BindingFlags.Instance | BindingFlags.Public, null, new object[] { manager }, null));
        using (XmlReader reader = XmlReader.Create(new StringReader("<KeyMapping Version='1.0'><ShortcutTable ContextName='Global'>"
          + "<Shortcut Name='FindNext' Group='Standard' FirstKey='F3' /></ShortcutTable></KeyMapping>")))
        {
          reader.MoveToContent();
          Call(manager, "LoadFromXml", reader);
        }
        Call(global, "RebuildShortcutIndexes");

        CommandStatus answer = CommandStatus.Handled;
        int invoked = 0;
        var target = new Moq.Mock<ICommandTarget>();
        target.Setup(t => t.UpdateCommand(findNext, null)).Callback(() => findNext.Enabled = true).Returns(() => answer);
        target.Setup(t => t.InvokeCommand(findNext, null)).Callback(() => invoked++).Returns(() => answer);
        var keys = (IKeyboardProcessor)manager;
        Assert.True(keys.ProcessKey((int)Keys.F3, 0, target.Object));
        Assert.Equal(1, invoked);
        Assert.False(keys.ProcessKey((int)Keys.I, 0, target.Object));
        answer = CommandStatus.NotSupported;
        Assert.False(keys.ProcessKey((int)Keys.F3, 0, target.Object));
        Assert.Equal(2, invoked);
      }
      finally
      {
        ServiceRegistrations.Restore(ids, saved);
      }
    }

    // The main form's bar manager (070 StudioBarManager): while documents are open in the MDI form, only a
    // one-letter key may go to a control's mnemonic; a function key still runs the toolbar item it is the shortcut of.
    [Fact]
    public void AFunctionKeyRunsItsToolbarItemWhileDocumentsAreOpen()
    {
      using (var form = new Form { IsMdiContainer = true })
      using (var document = new Form { MdiParent = form })
      using (var bars = (DevExpress.XtraBars.BarManager)Activator.CreateInstance(typeof(IOptionGroup).Assembly.GetType("fE2I.StudioBarManager", true)))
      {
        bars.Form = form;
        int runs = 0;
        var execute = new DevExpress.XtraBars.BarButtonItem(bars, "Execute") { ItemShortcut = new DevExpress.XtraBars.BarShortcut(Keys.F5) };
        execute.ItemClick += (sender, e) => runs++;
        MethodInfo accelerator = bars.GetType().GetMethod("ProcessLinkAccelerator", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.True((bool)accelerator.Invoke(bars, new object[] { Keys.F5 }));
        Assert.Equal(1, runs);
      }
    }
  }
}
