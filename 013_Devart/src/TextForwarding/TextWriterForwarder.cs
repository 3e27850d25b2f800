/*
 * Passes each chunk written through the IChunkSink calls straight to a TextWriter set by
 * SetInnerWriter, which must be called before Write. EndWriting does nothing, so the inner writer
 * is neither flushed nor closed here.
 */
using System.IO;
using System.Runtime.CompilerServices;

namespace TextForwarding {
	internal class TextWriterForwarder : 
		ChunkIo.IChunkSink
	{
		private TextWriter innerWriter;
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public TextWriterForwarder ()
		{
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public TextWriter GetInnerWriter ()
		{
			return this.innerWriter;
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public void SetInnerWriter (TextWriter value)
		{
			this.innerWriter = value;
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public void Write (char[] buffer, int index, int count)
		{
			this.GetInnerWriter ().Write (buffer, index, count);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public void EndWriting ()
		{
		}
	}
}
