namespace Devart.SytaTor.Events.SecurityManagerEvents
{
  /// <summary>The payload of <see cref="ShowSecurityManagerEvent"/>: the connection to show, or null for the current one.</summary>
  public class ShowSecurityManagerEventArgs
  {
    public IDataConnectionSupport Connection { get; set; }
  }
}
