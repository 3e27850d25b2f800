namespace Devart.SytaTor
{
	/// <summary>
	/// Provides constants for the object properties.
	/// </summary>
	internal static class DbObjectProperties
	{
		/// <summary>
		/// Property keys for the object model, used as lookup names.
		/// </summary>
		public const string Parent = "Parent";
		#region DbObject properties

		public const string DataType = "DataType";
		#endregion

		#region RefactoringObject properties

		// object itself
		public const string AlteredObjectName = "AlteredObjectName";

		// object, that statement (column, constraint, parameter, etc) refer to
		public const string TargetObject = "TargetObject";

		// procedure, that statement (argument) refer to
		public const string TargetProcedure = "TargetProcedure";

		//this property should refer to the object lom in which the trigger is defined
		public const string Trigger_RelatedKey = "Trigger_RelatedKey";

		// table, that index references
		public const string Target_Columns = "Target_Columns";
		/// <summary>
		/// Index_RelatedKey and Key_RelatedIndex are separate keys, one for each direction of the
		/// index and key relation.
		/// </summary>
		public const string Index_RelatedKey = "Index_RelatedKey";

		// columns, that index include
		public const string Index_IncludeColumn = "Index_IncludeColumn";
		public const string Index_PrimaryIndex = "Index_PrimaryIndex";

		public const string Key_RelatedIndex = "Key_RelatedIndex";

		/// <summary>
		/// Foreign key properties: own column, referenced table, referenced column.
		/// </summary>
		public const string FK_OwnColumn = "FK_OwnColumn";
		public const string FK_ReferencesTable = "FK_ReferencesTable";
		public const string FK_ReferencesColumn = "FK_ReferencesColumn";
		public const string EnableTrigger = "EnableTrigger";
		public const string UserType_BaseType = "UserType_BaseType";
		#endregion

		/// <summary>
		/// Key for the owner of an object, separate from Parent.
		/// </summary>
		public const string ObjectOwner = "ObjectOwner";

	}
}
