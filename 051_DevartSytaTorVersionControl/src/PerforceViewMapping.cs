/*
 * Holds one depot-path to client-path pair and renders it as the text "depot client", which both
 * equality and hashing use. Two mappings, or a mapping and a plain string, match when that text
 * matches, ignoring case under the invariant culture.
 */
using System;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.VersionControl
{
    public class PerforceViewMapping
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal PerforceViewMapping(string depotPath, string clientPath)
        {
            this.DepotPath = depotPath;
            this.ClientPath = clientPath;
        }
        public string DepotPath { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public string ClientPath { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		 [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return this.DepotPath + " " + this.ClientPath;
        }
		 [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            // Hashes with the same case-insensitive invariant comparer that Equals uses, so
            // mappings differing only in letter case hash alike and dictionary or set lookups stay
            // consistent.
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(this.ToString());
        }

		 [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            string str = obj as string;
            if (str != null)
            {
                // For example, the mapping ("//depot/a", "//ws/a") equals the string "//DEPOT/A
                // //ws/a".
                return String.Compare(this.ToString(), str, StringComparison.InvariantCultureIgnoreCase) == 0;
            }

            var mapping = obj as PerforceViewMapping;
            if (mapping != null)
                return this.Equals((object)mapping.ToString());

            return base.Equals(obj);
        }
    }
}
