/*
 * Tool window panes for SQL Server: after creation, a " (SQL Server)" suffix is added to the
 * caption only when more than one database provider is registered.
 */
using System.Runtime.InteropServices;
using Devart.Shell;
using Devart.Shell.Vs;

namespace Devart.SytaTor.SqlServer.Vs
{
    public class SqlServerVsToolWindowPane : VsToolWindowPane
    {
		public override void OnToolWindowCreated()
		{
 			 base.OnToolWindowCreated();
			 IDatabaseProviderService providerService = ServiceManager.GetService<IDatabaseProviderService>();
             if (providerService.Count > 1)
				 Caption = toolWindow.Caption + " (SQL Server)";
		}
	}
    
    [Guid("7F1883C8-BB38-429D-BF8A-14694BDE3794")]
    public class SecurityManagerPane : SqlServerVsToolWindowPane
    {
        public SecurityManagerPane()
        {
            BitmapIndex = 5;
            BitmapResourceID = 211;
        }
    }
}
