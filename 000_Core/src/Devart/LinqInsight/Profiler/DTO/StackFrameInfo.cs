namespace Devart.LinqInsight.Profiler.DTO
{
	/// <summary>
	/// One frame of the stack that the profiled program was on when it sent a message.
	/// </summary>
	public sealed class StackFrameInfo
	{
		public string AssemblyName { get; set; }
		public string TypeNamespace { get; set; }
		public string TypeName { get; set; }
		public string MethodName { get; set; }
		public string FileName { get; set; }
		public int Line { get; set; }
		public int Column { get; set; }

		public string TypeFullName
		{
			get { return string.IsNullOrEmpty(TypeNamespace) ? TypeName : TypeNamespace + "." + TypeName; }
		}

		public string MethodFullName
		{
			get { return TypeFullName + "." + MethodName; }
		}
	}
}
