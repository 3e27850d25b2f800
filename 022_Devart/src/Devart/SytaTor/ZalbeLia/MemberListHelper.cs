/*
 * Pairs a character with a policy for how typing it is handled during completion;
 * RoutineCallGenerator builds these for the brackets of a routine call. The character and policy
 * are fixed at construction, while Point and Length can be set later.
 */
using Devart.SytaTor.ZalbeLia;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
	enum ChPolicies
	{
		None,
		EnterKey,
		CommitAndMoveRight
	}

	class Chars
	{
		private char ch;
		private ChPolicies policy;
		private Point point;
		private uint length;

		public Chars(char ch, ChPolicies policy)
		{
			Ch = ch;
			Policy = policy;
		}

		public char Ch
		{
			get
			{
				return ch;
			}
			private set
			{
				ch = value;
			}
		}

		public ChPolicies Policy
		{
			get
			{
				return policy;
			}
			private set
			{
				policy = value;
			}
		}


		public Point Point
		{
			get
			{
				return point;
			}
			set
			{
				point = value;
			}
		}

		public uint Length
		{
			get
			{
				return length;
			}
			set
			{
				length = value;
			}
		}
	}
}
