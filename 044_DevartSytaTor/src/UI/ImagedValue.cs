/*
 * Pairs an image index with display text. ToString returns the text, and CompareTo orders values
 * by comparing that text with the other object's ToString, so obj must not be null.
 */
using System;

namespace Devart.SytaTor.UI
{
	public class ImagedValue : IComparable
	{
		public ImagedValue(int imageId, string value)
		{
			ImageID = imageId;
			Value = value;
		}

		public int ImageID { get; private set; }
		public string Value { get; private set; }

		public override string ToString()
		{
			return Value;
		}

		public int CompareTo(object obj)
		{
			return String.Compare(ToString(), obj.ToString());
		}
	}
}
