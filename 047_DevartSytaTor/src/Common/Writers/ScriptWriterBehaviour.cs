/*
 * Base for the output policies ScriptWriter delegates to: it holds a required target TextWriter,
 * and subclasses decide which chars of each write reach it.
 */
using System.IO;

namespace Devart.SytaTor.Common.Writers
{
	public abstract  class ScriptWriterBehaviour
	{
		 private readonly TextWriter _writer;

		 protected ScriptWriterBehaviour(TextWriter writer)
		 {
			 _writer = writer.ArgumentNotNull("writer");
		 }

		 public TextWriter Output
		 {
			 get { return _writer; }
		 }


		 public abstract void Write(char value);

		 public abstract void Write(char[] buffer, int index, int count);

		 public abstract void WriteLine();
	}
}
