namespace Devart.Shell
{
	/// <summary>
	/// The state of a compared block, line or symbol. The default value (None) means "not yet assigned":
	/// the engines test for it while they match.
	/// </summary>
	public enum ComparisonState
	{
		None, Unknown, NotSet = None,
		Identical, Equal = Identical, Same = Identical, Match = Identical, NoChanges = Identical, Unchanged = Identical,
		Similar,
		Changed, Modified = Changed, Different = Changed, NotEqual = Changed, NotMatch = Changed, Mismatch = Changed, Redaction = Changed, TotalChange = Changed, ModifiedAndTransferred = Changed, EndOfLineMismatch = Changed, NotSimilar = Changed,
		Added, Inserted = Added, Insert = Added, New = Added, Additional = Added, LineInserted = Added, InsertTatget = Added, AddedLeft = Added, LeftOnly = Added,
		Deleted, Removed = Deleted, Delete = Deleted, DeleteLine = Deleted, LineDeleted = Deleted, Missing = Deleted, InsertSource = Deleted, OmittedLine = Deleted,
		Moved, Mapped = Moved,
		Conflict,
		Skip, LeftEmpty = Skip, LeftFirstEmpty = Skip, LeftGrayed = Skip, RightGrayed = Skip
	}
}
