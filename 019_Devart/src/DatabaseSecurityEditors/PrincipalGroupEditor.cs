/*
 * Builds an alter script for a principal group by comparing its member users before and after
 * editing. It passes both user lists to the comparison service. Other object kinds use the base
 * script, and without a comparison service the script is empty.
 */
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.Security;
using Devart.Shell;

namespace DatabaseSecurityEditors
{
	class PrincipalGroupEditor : DbSecurityEditor
	{
		public PrincipalGroupEditor(IIocContainer container)
			: base(container)
		{
		}

		public override string GetCurrentAlterText(bool quiet)
		{
			if (ComparisonService != null)
			{
				DbPrincipalGroup role = localObject as DbPrincipalGroup;
				if (role != null)
				{
					List<IDbObject> originalObjects = GetDbObjects(role);
					List<IDbObject> modifiedObjects = GetDbObjects((DbPrincipalGroup)GetDbObject());
					// When quiet is set, the minimal option set is used instead of the full
					// synchronization options.
					return ComparisonService.GetAlterScript(originalObjects, modifiedObjects,
						quiet ? MinimalSynchronizationOptions : SynchronizationOptions, true, false, true);
				}
				else
					return base.GetCurrentAlterText(quiet);
			}
			return string.Empty;
		}

		private List<IDbObject> GetDbObjects(DbPrincipalGroup localObject)
		{
			List<IDbObject> retVal = new List<IDbObject>();

			// Pending modifications are applied first so the Users list reflects edits before it
			// is compared.
			localObject.ApplyModifications();

			foreach (IDbPrincipal user in localObject.Users)
			{
				IDbObject user1 = user;
				retVal.Add(user1);
			}
			return retVal;
		}
	}
}
