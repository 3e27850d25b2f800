/*
 * Wraps one of four encryption algorithm identifiers, giving it a readable label for display while
 * still converting back to the raw identifier.
 */
using System;

namespace Devart.SytaTor.SqlServer.DatabaseEncryption
{
	internal class AlgorithmViewModel
	{
		private string displayName;

		public string Name { get; set; }

		public AlgorithmViewModel(string name)
		{
			Name = name;
			// Matching is ordinal and case-sensitive, so "aes_128" or any unlisted name reaches
			// the throw below.
			if (string.Equals(Name, "AES_128", StringComparison.Ordinal))
			{
				displayName = "AES 128";
			}
			else if (string.Equals(Name, "AES_192", StringComparison.Ordinal))
			{
				displayName = "AES 192";
			}
			else if (string.Equals(Name, "AES_256", StringComparison.Ordinal))
			{
				displayName = "AES 256";
			}
			else
			{
				if (!string.Equals(Name, "TRIPLE_DES_3KEY", StringComparison.Ordinal))
				{
					throw new InvalidOperationException("Unknown encryption algorithm.");
				}
				displayName = "Triple DES";
			}
		}

		/// <summary>
		/// An instance for "AES_256" converts to "AES_256", while ToString gives "AES 256"; null
		/// converts to an empty string.
		/// </summary>
		public static implicit operator string(AlgorithmViewModel model)
		{
			if (model == null)
			{
				return string.Empty;
			}
			return model.Name;
		}

		public override string ToString()
		{
			return displayName;
		}
	}
}
