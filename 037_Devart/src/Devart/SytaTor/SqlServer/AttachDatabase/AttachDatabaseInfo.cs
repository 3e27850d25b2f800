/*
 * Wraps one DatabaseFilesInfo for attaching a database. It passes through its name, owner and
 * files, and adds an editable target name, an error message and a status. Its operators compare
 * against the exact wrapped instance and convert back to it implicitly.
 */
using Devart.SytaTor.SqlServer.DatabaseManagement;

namespace Devart.SytaTor.SqlServer.AttachDatabase
{
	public class AttachDatabaseInfo
	{
	    private readonly DatabaseFilesInfo filesInfo;

		public AttachDatabaseInfo(DatabaseFilesInfo filesInfo)
		{
			Guard.ArgumentNotNull(filesInfo, "filesInfo");

		    this.filesInfo = filesInfo;
		    // The target name starts as the source name, and Name keeps reporting the wrapped name
		    // after AttachAs changes.
		    AttachAs = filesInfo.Name;
        }

	    public string Name
	    {
	        get
	        {
                return filesInfo.Name;
	        }
	    }

        public string AttachAs { get; set; }

        public string Owner
        {
            get { return filesInfo.Owner; }
        }

	    public System.Collections.IList DatabaseFiles
	    {
            get
            {
                // Throws InvalidCastException if Files does not implement IList.
                return (System.Collections.IList)filesInfo.Files;
            }
	    }

	    public string ErrorMessage { get; set; }

	    public OperationStatus Status { get; set; }

        #region operators

        public static bool operator ==(AttachDatabaseInfo a, DatabaseFilesInfo b)
        {
            // The object cast forces a reference null check instead of re-entering this overloaded
            // operator.
            if ((object)a == null)
                return b == null;
            // True only when a wraps this exact instance, not an equal copy.
            return (object)a.filesInfo == b;
        }

        public static bool operator !=(AttachDatabaseInfo a, DatabaseFilesInfo b)
        {
            return !(a == b);
        }

		/// <summary>
		/// Lets an instance be passed wherever a DatabaseFilesInfo is expected, and maps null to
		/// null.
		/// </summary>
		public static implicit operator DatabaseFilesInfo(AttachDatabaseInfo a)
		{
		    if ((object)a == null)
		        return null;
		    return a.filesInfo;
		}
        #endregion operators
    }
}
