using System;

namespace Devart.SytaTor.VersionControl
{
    /// <summary>
    /// Provides data about the view mappings specified in the client spec.
    /// </summary>
    public class PerforceViewMapping
    {
        private string depotPath;
        private string clientPath;

        /// <summary>
        /// Only code in this assembly creates mappings, and both paths stay fixed afterwards
        /// because the setters are private.
        /// </summary>
        internal PerforceViewMapping(string depotPath, string clientPath)
        {
            this.DepotPath = depotPath;
            this.ClientPath = clientPath;
        }

        /// <summary>
        /// Gets or sets the depot path.
        /// </summary>
        /// <value>The depot path.</value>
        public string DepotPath
        {
            get { return this.depotPath; }
            private set { this.depotPath = value; }
        }

        /// <summary>
        /// Gets or sets the client path.
        /// </summary>
        /// <value>The client path.</value>
        public string ClientPath
        {
            get { return this.clientPath; }
            private set { this.clientPath = value; }
        }

        /// <returns>Returns a string that represents the current object.</returns>
        public override string ToString()
        {
            // The depot and client paths are joined by one space, e.g. "//depot/a/... //ws/a/...",
            // and this text is what Equals and GetHashCode work from.
            return this.DepotPath + " " + this.ClientPath;
        }

        /// <returns>
        ///     <see langword="true" /> if the specified object is equal to the current object; otherwise, <see langword="false" />.</returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            // A string argument is matched against this mapping's text form, "depot client",
            // ignoring case with invariant culture rules.
            var str = obj as string;
            if (str != null)
                return string.Compare(this.ToString(), str, StringComparison.InvariantCultureIgnoreCase) == 0;

            // Two mappings are compared through their text forms, so they are equal when both
            // paths match ignoring case.
            var property = obj as PerforceViewMapping;
            if (property != null)
                return this.Equals(property.ToString());

            // Any other type falls back to reference equality, so null and unrelated objects give
            // false.
            return base.Equals(obj);
        }

        /// <returns>Returns a hash code for the current instance</returns>
        public override int GetHashCode()
        {
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(this.ToString());
        }
    }
}
