/*
 * Presenter contract for attaching databases: a view control, plus adding database info, checking
 * a database and file locations (one or a list), changing a file's location and firing a modified
 * event.
 */
using System.Collections.Generic;

using Devart.SytaTor.SqlServer;

using Devart.SytaTor.SqlServer.DatabaseManagement;

namespace Devart.SytaTor.SqlServer.AttachDatabase
{
  internal interface IAttachDatabasePresenter
  {
    System.Windows.Forms.Control View { get; }
    void AddDatabaseInfo();
    void ChangeFileLocation(DatabaseFileInfo fileInfo);
    void CheckDatabase(AttachDatabaseInfo databaseInfo);
    void CheckFileLocation(DatabaseFileInfo fileInfo); 
    void CheckFileLocation(List<DatabaseFileInfo> fileInfo);
    void FireModifiedEvent();
  }
}
