/*
 * Holds a pool lookup key made of a text, an owner and a scope. It gives keys value equality over
 * the text and the owner, so two keys built from the same values find the same pool entry.
 */
using System;
using Devart.Common;

namespace Devart.Data.PostgreSql
{
	internal class PoolKey
	{
		private string _text;
		private PoolOwner _owner;
		private PoolScope _scope;

		public PoolKey(string text, PoolOwner owner, PoolScope scope)
		{
			_text = text;
			_owner = owner;
			_scope = scope;
		}

		public string Text
		{
			get
			{
				return _text;
			}
		}

		public PoolOwner Owner
		{
			get
			{
				return _owner;
			}
		}

		public PoolScope Scope
		{
			get
			{
				return _scope;
			}
		}

		/// <summary>
		/// A null text falls back to the owner's hash, and a null owner falls back to the text's
		/// hash. When both are set, the owner's hash is XORed in only while
		/// ConnectionStringHelper.IsCaseSensitive is false.
		/// </summary>
		public override int GetHashCode()
		{
			if (Text == null && Owner == null && Scope == null)
				return 0;
			if (Text == null)
				return Owner.GetHashCode();
			if (Owner == null)
				return Text.GetHashCode();
			int hashCode = Text.GetHashCode();
			if (!ConnectionStringHelper.IsCaseSensitive)
				hashCode = hashCode ^ Owner.GetHashCode();
			return hashCode;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			PoolKey obj2 = obj as PoolKey;
			if (obj2 != null)
				return Equals(obj2);
			return false;
		}

		/// <summary>
		/// Texts must be both null or both set, and the same holds for owners. Texts are then
		/// compared with the invariant culture, which is case-sensitive, and owners with their own
		/// Equals. Scope takes no part in the comparison.
		/// </summary>
		private bool Equals(PoolKey key)
		{
			if ((Text == null && key.Text != null)
				|| (Text != null && key.Text == null))
				return false;

			if ((Owner == null && key.Owner != null)
				|| (Owner != null && key.Owner == null))
				return false;

			if (Text == null && key.Text == null)
				return Owner.Equals(key.Owner);

			StringComparison comparison = StringComparison.InvariantCulture;

			if (Owner == null && key.Owner == null)
				return string.Compare(Text, key.Text, comparison) == 0;

			if (string.Compare(Text, key.Text, comparison) == 0)
				return Owner.Equals(key.Owner);

			return false;
		}
	}
}
