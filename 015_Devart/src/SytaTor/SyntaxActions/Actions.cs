/*
 * Names the actions of a script object builder as dotted strings. Each value is built at compile
 * time from ScriptObjectBuilderPrefix, a dot and the action name, so every value reads
 * "ScriptObjectBuilder.<Action>".
 */
namespace Devart.SytaTor.SyntaxActions
{
	internal class Actions
	{
		/// <summary>
		/// Every action below is derived from this value. Changing it renames all of them, for
		/// example AlterObject would no longer be "ScriptObjectBuilder.AlterObject".
		/// </summary>
		public const string ScriptObjectBuilderPrefix = "ScriptObjectBuilder";
		public const string EnableObjectBuilder = ScriptObjectBuilderPrefix + ".EnableObjectBuilder";
		public const string AlterObject = ScriptObjectBuilderPrefix + ".AlterObject";
		public const string StartObject = ScriptObjectBuilderPrefix + ".StartObject";
		public const string EndObject = ScriptObjectBuilderPrefix + ".EndObject";
		public const string AddReference = ScriptObjectBuilderPrefix + ".AddReference";
		public const string SetProperty = ScriptObjectBuilderPrefix + ".SetProperty";

		public const string CreateObjectModel = ScriptObjectBuilderPrefix + ".CreateObjectModel";
		public const string CreateTypeReference = ScriptObjectBuilderPrefix + ".CreateTypeReference";
		public const string CreateTableTypeReference = ScriptObjectBuilderPrefix + ".CreateTableTypeReference";
		public const string ChangeDefaultOwner = ScriptObjectBuilderPrefix + ".ChangeDefaultOwner";
		public const string UpdateLocation = ScriptObjectBuilderPrefix + ".UpdateLocation";
		public const string SetAlterAction = ScriptObjectBuilderPrefix + ".SetAlterAction";

		/// <summary>
		/// Keys for a routine's name and number, built the same way as the actions above.
		/// </summary>
		public const string ExecRoutineName = ScriptObjectBuilderPrefix + ".ExecRoutineName";
		public const string ExecRoutineNumber = ScriptObjectBuilderPrefix + ".ExecRoutineNumber";


	}
}
