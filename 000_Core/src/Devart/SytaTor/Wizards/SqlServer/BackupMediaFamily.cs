using System;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>One device (file, tape...) of a backup media set.</summary>
  public class BackupMediaFamily
  {
    public int MediaSetId { get; set; }

    public Guid MediaFamilyId { get; set; }

    public int SequenceNumber { get; set; }

    public string LogicalName { get; set; }

    public string PhysicalName { get; set; }

    public BackupDeviceType DeviceType { get; set; }
  }
}
