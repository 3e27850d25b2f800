/*
 * An abstract script-execution wizard for importing a schema: its constructor sets the header
 * image, name, caption and start text, and widens the minimum size for a Russian UI. Its overrides
 * supply the success, failure and abort texts, a lazily loaded icon, and a fixed true for
 * InitDatabase. Before execution it validates the connection by pinging it if open or opening it
 * otherwise. InitProgressMessage formats the header, database and progress texts from the
 * connection name and DatabaseName, and OutputMessage writes the database line when execution
 * starts.
 */
using System;
using System.Reflection;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Wizards;
using Devart.SytaTor;

namespace Devart.SytaTor.Wizards
{
  public abstract class SchemaImportWizard : ExecuteScriptWizard
  {
    /// <summary>
    /// Set in InitProgressMessage and written in OutputMessage(true), so it stays null until
    /// InitProgressMessage has run.
    /// </summary>
    protected string restoreBeginDatabase;
    private Icon icon;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected SchemaImportWizard()
    {
      // Set the wizard's header image
      HeaderImage = MiscUtils.GetImage(Assembly.GetExecutingAssembly(), "SchemaImport.png");

      // Set the wizard name
      Name = "SchemaImportWizard";

      // Set the wizard caption
      Caption = Devart.SytaTor.SR.SchemaImportWizardCaption;

      actionText = SR.RestoreWizard_StartText;

      allowRetry = false;

      // The language code is compared case-insensitively; only a Russian UI gets
      // MinimalSizeCorrection (100, 0), and other locales keep the inherited value.
      if (string.Compare(Devart.Shell.ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, 
        "ru", StringComparison.InvariantCultureIgnoreCase)  == 0)
        MinimalSizeCorrection = new Point(100, 0) ;
    }

    protected override string ExecutionSucceededText
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get
      {
        return SR.RestoreFinishPage_RestoreSuccessMsg;
      }
    }

    protected override string ExecutionFailedText
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get
      {
        return SR.RestoreFinishPage_RestoreFailMsg;
      }
    }

    protected override string ExecutionAbortPartText
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get
      {
        return ProviderSR.SchemaImportAbortPart;
      }
    }

    protected override Icon Icon
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get
      {
        // The icon is loaded from the assembly's resources on first access and cached in the field
        // afterwards.
        if (icon == null)
        {
          icon = MiscUtils.GetIcon(Assembly.GetExecutingAssembly(), "restore-data.ico");
        }
        return icon;
      }
    }

    protected override bool InitDatabase
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get
      {
        return true;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override UISequenceSteps GetUISequenceStep(string pageId)
    {
      // Only the connection page maps to the Choose step; every other page id uses the base
      // mapping.
      if (pageId == "PageSchemaConnection")
        return Devart.Shell.UISequenceSteps.Choose;

      return base.GetUISequenceStep(pageId);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override bool IsWizardValid()
    {
      if (!base.IsWizardValid())
        return false;

      // Any exception from Ping or Open is not caught here and reaches the caller, so true is
      // returned only when the connection check completes.
      if (ConnectionSupport.IsOpen)
        ConnectionSupport.Ping();
      else
        ConnectionSupport.Open();

      return true;
    }

    protected override string OutputDoneMessage
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get
      {
        return ProviderSR.ExecutionFinished;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void InitProgressMessage()
    {
      base.InitProgressMessage();
      restoreBeginHeader = string.Format(SR.SchemaImportOutput, ConnectionSupport.DataConnection.Name);
      restoreBeginDatabase = string.Format(SR.SchemaImportBegin, DatabaseName);
      // The literal "{0}" is passed as an argument, so the result keeps a {0} placeholder for a
      // later string.Format call to fill.
      progressMessage = string.Format(SR.SchemaImportProgressMessage, DatabaseName, "{0}");
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void OutputMessage(bool start)
    {
      base.OutputMessage(start);

      // The database line follows the base output and is written only at the start of execution.
      if (start)
        ServiceManager.Output.OutputString("General", restoreBeginDatabase, false);
    }
  }
}
