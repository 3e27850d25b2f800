/*
 * Immutable value combining a caret position, an entire-statement flag and a feature, compared
 * field by field so that equal requests produce equal hashes.
 */
using System.Drawing;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	internal struct ContextRequest
	{
		private readonly bool entireStatement;

		private readonly ZalbeLiaFeature feature;

		private readonly Point position;

		public ContextRequest(Point position, bool entireStatement, ZalbeLiaFeature feature)
		{
			this.entireStatement = entireStatement;
			this.feature = feature;
			this.position = position;
		}

		public bool EntireStatement
		{
			get { return entireStatement; }
		}

		public ZalbeLiaFeature Feature
		{
			get { return feature; }
		}

		public Point Position
		{
			get { return position; }
		}

		public override int GetHashCode()
		{
			// When true, the flag sets bit 29. Shifting the feature hash left by 30 keeps only its
			// lowest two bits, so features that differ only in higher bits hash alike while Equals
			// still tells them apart.
			return Position.GetHashCode() ^ (EntireStatement.GetHashCode() << 29) ^ (Feature.GetHashCode() << 30);
		}

		public override bool Equals(object obj)
		{
			if (obj is ContextRequest)
			{
				ContextRequest other = (ContextRequest)obj;
				if (Position.Equals(other.Position) && EntireStatement == other.EntireStatement)
				{
					return Feature == other.Feature;
				}
			}
			return false;
		}
	}
}
