using System;
using System.Runtime.InteropServices;
using Devart.Shell;

namespace Devart.SytaTor.DataEditor
{
  /// <summary>
  /// The data editor module (ModuleConstants.ModuleIdDataEditor), registered in Studio/registry: it gives the data
  /// view service that makes the documents' Data views. No file holds its data export wizard, so asking it for one
  /// is cancelled, as it was while the module could not be loaded. It adds the Data view's New Pivot Table command
  /// (NewPivotGrid in its "DataEditor" group, which the SQL document handles).
  /// </summary>
  [Guid("B412224F-E813-435A-BD94-C19D99DAF1E3")]
  public sealed class DataEditorModule : IModule, IWizardFactory
  {
    public void Attach()
    {
    }

    public void Detach()
    {
    }

    public void SetupUI()
    {
      ServiceManager.Commands.RegisterCommandGroup("DataEditor", typeof(DataEditorModule).GUID);
      ServiceManager.Commands.AddCommand("NewPivotGrid", "DataEditor", "Database", DbStringsRes.DbTable_NewPivotTable, string.Empty, 3708, CommandBehaviour.DefaultUcov);
    }

    public IToolWindowControl CreateToolWindowControl(Guid windowId)
    {
      return null;
    }

    public object GetService(Guid serviceId)
    {
      return serviceId == typeof(IDataViewService).GUID ? new DataViewService() : null;
    }

    public IWizard CreateWizard(string wizardType)
    {
      throw new OperationCanceledException();
    }
  }
}
