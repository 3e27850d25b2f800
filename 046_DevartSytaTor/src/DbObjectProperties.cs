using System;

namespace Devart.SytaTor
{
	/// <summary>
	/// Extended Properties for database objects used for DatabaseObject.ExtendedProperties array. It is not recommended that the developer use these properties directly.
	/// </summary>
	public class DbObjectProperties
	{
		/// <summary>
		/// Should be returns a type-owner to the current sub-object.
		/// </summary>
		public const string Parent = "Parent";
		
		/// <summary>
		/// Data type column.
		/// </summary>
		public const string DataType = "DataType";

		/// <summary>
		/// The string value matches the constant name, as with every key in this class. Because
		/// these are const fields, each value is compiled into the code that uses it, so a changed
		/// string only reaches callers once they are rebuilt; until then, entries written under the
		/// old text are no longer found under the new one.
		/// </summary>
		public const string DefaultObject = "DefaultObject";

		/// <summary>
		/// Primary table, which contains referenced columns. For foreign keys only.
		/// </summary>
		public const string TargetObject = "TargetObject";

		/// <summary>
		/// Like the other keys, this value must stay distinct from every other key here; two
		/// constants with the same text would refer to the same metadata entry.
		/// </summary>
		public const string TargetProcedure = "TargetProcedure";

		/// <summary>
		/// Related trigger key.
		/// </summary>
		public const string Trigger_RelatedKey = "Trigger_RelatedKey";

		/// <summary>
		/// Paired with TargetTypeColumns below. They are separate keys, so the columns of a
		/// referenced object and the columns of a referenced type can be stored side by side
		/// without overwriting each other.
		/// </summary>
		public const string TargetColumns = "TargetColumns";

		/// <summary>
		/// Its name differs from TargetColumns only by "Type", so check which of the two keys is
		/// meant before reading or writing an entry.
		/// </summary>
		public const string TargetTypeColumns = "TargetTypeColumns";

		/// <summary>
		/// Related index, which will grants access to the appropriate index properties.
		/// </summary>
		public const string Index_RelatedKey = "Index_RelatedKey";

		/// <summary>
		/// Index_ PrimaryIndex Related key, which will return access to their corresponding catalog of properties.
		/// </summary>
		public const string Index_PrimaryIndex = "Index_PrimaryIndex";

		/// <summary>
		/// Related index, which will grants access to the appropriate index properties.
		/// </summary>
		public const string Key_RelatedIndex = "Key_RelatedIndex";
		
		/// <summary>
		/// Own column.
		/// </summary>
		public const string FK_OwnColumn = "FK_OwnColumn";

		/// <summary>
		/// Primary or related table for one of basetables.
		/// </summary>
		public const string FK_ReferencesTable = "FK_ReferencesTable";

		/// <summary>
		/// Related table column, which will grants access to the corresponding catalog properties..
		/// </summary>
		public const string FK_ReferencesColumn = "FK_ReferencesColumn";

		/// <summary>
		/// Returns the base type UDTD.
		/// </summary>
		public const string UserType_BaseType = "UserType_BaseType";

		/// <summary>
		/// Object owner of the user-defined data type.
		/// </summary>
		public const string ObjectOwner = "ObjectOwner";

		/// <summary>
		/// Object source.
		/// </summary>
		public const string Source = "Source";
		
		/// <summary>
		/// Schema validation for the XML-schema.
		/// </summary>
		public const string ValidationSchema = "ValidationSchema";

		/// <summary>
		/// The name of the parent directory ( "Default" custom types are ignored).
		/// </summary>
		public const string DefaultDatabase = "DefaultDatabase";

		/// <summary>
		/// Returns a string containing the code, which the object was created. Allows control of the chaining of operations ALTER /CREATE.
		/// </summary>
		public const string BodyReference = "BodyReference";

        /// <summary>
        /// AMA Adding members (for a UDT only)
        /// </summary>
        public const string AddMember = "AddMember";

        /// <summary>
        /// DMA Drop/member/attribute (for UDT only)
        /// </summary>
        public const string DropMember = "DropMember";

        /// <summary>
        /// CMA Change Member/Parameter (for UDT only)
        /// </summary>
        public const string ChangeMember = "ChangeMember";

        /// <summary>
        /// Alter object name
        /// </summary>
        public const string AlteredObjectName = "AlteredObjectName";

        /// <summary>
        /// enable the trigger.
        /// </summary>
        public const string EnableTrigger = "EnableTrigger";

        /// <summary>
        /// Asking table script for disabled index.
        /// </summary>
        public const string IsDisableIndex = "IsDisableIndex";

        /// <summary>
        /// Determines whether table script is alter of lock escalation.
        /// </summary>
        public const string AlterLockEscalation = "AlterLockEscalation";

        /// <summary>
        /// The class holds only constants, so an instance carries no state; the keys are read
        /// through the class name, as in DbObjectProperties.Parent.
        /// </summary>
        public DbObjectProperties()
		{
		}
	}
}
