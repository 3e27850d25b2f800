/*
 * Immutable description of one context request: the feature asking, the caret's absolute position
 * in the editor, and the buffer version the request was made against.
 */
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	public class ContextRequestData
	{
		private readonly Point absolutePosition;
		private readonly int bufferVersion;
		private readonly ZalbeLiaFeature callerFeature;

		public ContextRequestData(ZalbeLiaFeature feature, Point absolutePosition, int bufferVersion)
		{
			this.absolutePosition = absolutePosition;
			this.bufferVersion = bufferVersion;
			this.callerFeature = feature;
		}

		public ZalbeLiaFeature Feature => this.callerFeature;

		public Point AbsolutePosition => this.absolutePosition;

		public int BufferVersion => this.bufferVersion;
	}
}
