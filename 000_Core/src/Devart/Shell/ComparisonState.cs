namespace Devart.Shell
{
	/// <summary>
	/// The state of a compared block, line or symbol. The default value (None) means "not yet assigned":
	/// the engines test for it while they match. A changed block (lines changed on both sides) is also
	/// called a conflict by the engine.
	/// </summary>
	public enum ComparisonState
	{
		None = 0, Unknown = 1, NotSet = None,
		Identical = 2, Equal = Identical, Same = Identical, Match = Identical, NoChanges = Identical, Unchanged = Identical, Additional = Identical, NotModified = Identical,
		Similar = 3,
		Changed = 4, Modified = Changed, Different = Changed, NotEqual = Changed, NotMatch = Changed, Mismatch = Changed, Redaction = Changed, TotalChange = Changed, ModifiedAndTransferred = Changed, EndOfLineMismatch = Changed, NotSimilar = Changed, Conflict = Changed,
		Added = 5, Inserted = Added, Insert = Added, New = Added, LineInserted = Added, InsertTatget = Added, AddedLeft = Added, LeftOnly = Added,
		Deleted = 6, Removed = Deleted, Delete = Deleted, DeleteLine = Deleted, LineDeleted = Deleted, Missing = Deleted, InsertSource = Deleted, OmittedLine = Deleted,
		Moved = 7, Mapped = Moved,
		Skip = 8, LeftEmpty = Skip, LeftFirstEmpty = Skip, LeftGrayed = Skip, RightGrayed = Skip
	}
}
