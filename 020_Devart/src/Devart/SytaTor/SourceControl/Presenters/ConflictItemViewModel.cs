/*
 * Wraps one ComparisonObject as a conflict row. The change label is always the conflict text,
 * whichever sides exist. Name, schema and object type come from Source when it is present and from
 * Target otherwise. If both are null, the constructor throws.
 */
namespace Devart.SytaTor.SourceControl.Presenters {
	using Devart.SytaTor.SourceControl;
	using System;

	internal class ConflictItemViewModel : ISourceControlItemViewModel {
		public ConflictItemViewModel(ComparisonObject comparisonObject) {
			ComparisonObject = comparisonObject;

			ChangeType = SourceControlSR.ChangeTypeConflictDisplayText;
			ObjectName = comparisonObject.Source != null ? comparisonObject.Source.Name : comparisonObject.Target.Name;
			Owner = comparisonObject.Source != null ? comparisonObject.Source.SchemaName : comparisonObject.Target.SchemaName;
			Type = comparisonObject.Source != null ? comparisonObject.Source.ObjectType : comparisonObject.Target.ObjectType;
		}

		public bool Checked { get; set; }
		public string Type { get; private set; }
		public string ObjectName { get; private set; }
		public string Owner { get; private set; }
		public string ChangeType { get; private set; }
		public string LastChanged { get; private set; }
		public ComparisonObject ComparisonObject { get; private set; }

		/// <summary>
		/// Each string equals its property's name, so renaming a property means updating its string
		/// too.
		/// </summary>
		public static string CheckedProperty = "Checked";
		public static string TypeProperty = "Type";
		public static string ObjectNameProperty = "ObjectName";
		public static string ChangeTypeProperty = "ChangeType";
		public static string OwnerProperty = "Owner";
		public static string LastChangedProperty = "LastChanged";
	}
}
