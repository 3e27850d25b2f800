/*
 * Static rules for comparing and combining join types, where Full counts as covering both Left and
 * Right.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.LanguageService.StatementExpressions;
namespace Devart.SytaTor.QueryBuilder
{
	internal static class KeyListManager
	{
		public static bool Compare(JoinType keyType1, JoinType keyType2)
		{
			// Equal types match, and Full also matches Left or Right. The reverse is false: Left
			// compared with Full does not match.
			if (keyType1 == keyType2) return true;
			if (keyType1 == JoinType.Full)
				if (keyType2 == JoinType.Left || keyType2 == JoinType.Right)
					return true;

			return false;
		}

		public static JoinType CheckFKIsFull(JoinType keyType, JoinType diffKeyType, IList<JoinType> supportedJoinTypes)
		{
			if (keyType == diffKeyType) return diffKeyType;
			bool keyTypeIsLeftOrRight = keyType == JoinType.Left || keyType == JoinType.Right;
			bool diffKeyTypeIsLeftOrRight = diffKeyType == JoinType.Left || diffKeyType == JoinType.Right;

			// Left combined with Right, in either order, becomes Full only if the supported list
			// contains Full; otherwise diffKeyType comes back unchanged.
			if (keyTypeIsLeftOrRight && diffKeyTypeIsLeftOrRight
				&& keyType != diffKeyType
				&& supportedJoinTypes != null && supportedJoinTypes.Contains(JoinType.Full))
				diffKeyType = JoinType.Full;

			return diffKeyType;
		}

		public static JoinType Subtract(JoinType keyType, JoinType diffKeyType)
		{
			// Equal types give Exact, and a non-Full keyType is returned as it is. Full minus Left
			// gives Right, Full minus Right gives Left, and anything else gives Unspecified.
			if (keyType == diffKeyType)
				return JoinType.Exact;

			if (keyType != JoinType.Full)
				return keyType;

			if (diffKeyType == JoinType.Left)
				return JoinType.Right;

			if (diffKeyType == JoinType.Right)
				return JoinType.Left;

			return JoinType.Unspecified;
		}
	}
}
