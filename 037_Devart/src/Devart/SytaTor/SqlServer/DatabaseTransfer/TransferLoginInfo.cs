/*
 * Names one login to copy, its name on the target, and whether that name already exists there.
 * Equals compares all three properties and returns false for null or another type.
 */
namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
    internal class TransferLoginInfo
    {
        public string SourceName { get; set; }

        public string DestinationName { get; set; }

        public bool IsDestNameExistsInTarget { get; set; }

        public override bool Equals(object obj)
        {
            TransferLoginInfo tli = obj as TransferLoginInfo;

            return
                tli != null
                && SourceName == tli.SourceName
                && DestinationName == tli.DestinationName
                && IsDestNameExistsInTarget == tli.IsDestNameExistsInTarget;
        }
    }
}
