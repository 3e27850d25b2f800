/*
 * Immutable value that groups the inputs ContextsUpdater needs for one detection pass, with value
 * equality over all three fields.
 */
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	internal struct ContextRequestSettings
	{
		private readonly bool allowUnterminatedComments;
		private readonly ZalbeLiaFeature feature;
		private readonly Point absolutePosition;

		public ContextRequestSettings(Point absolutePosition, bool allowUnterminatedComments, ZalbeLiaFeature feature)
		{
			this.allowUnterminatedComments = allowUnterminatedComments;
			this.feature = feature;
			this.absolutePosition = absolutePosition;
		}

		public bool AllowUnterminatedComments => this.allowUnterminatedComments;

		public ZalbeLiaFeature Feature => this.feature;

		public Point AbsolutePosition => this.absolutePosition;

		public override int GetHashCode()
		{
			// Shifts bind tighter than XOR, so this is point hash ^ (bool hash << 29) ^ (feature
			// hash << 30); true adds 0x20000000, and only the two lowest bits of the feature's
			// hash survive its shift, so some different features hash alike and Equals tells them
			// apart.
			return this.AbsolutePosition.GetHashCode() ^ this.AllowUnterminatedComments.GetHashCode() << 29 ^ this.Feature.GetHashCode() << 30;
		}

		public override bool Equals(object obj)
		{
			if (obj is ContextRequestSettings other)
			{
				return this.AbsolutePosition.Equals(other.AbsolutePosition)
					&& this.AllowUnterminatedComments == other.AllowUnterminatedComments
					&& this.Feature == other.Feature;
			}

			return false;
		}
	}
}
