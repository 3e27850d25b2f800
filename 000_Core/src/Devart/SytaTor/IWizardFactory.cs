using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>Makes a module's wizards by their type name ("ExecuteScriptWizard"...).</summary>
  public interface IWizardFactory
  {
    IWizard CreateWizard(string wizardType);
  }
}
