using System.Collections.ObjectModel;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
  /// <summary>The steps of a copy database job in their order, found also by name.</summary>
  internal class JobStepCollection : KeyedCollection<string, JobStep>
  {
    protected override string GetKeyForItem(JobStep item)
    {
      return item.Name;
    }
  }
}
