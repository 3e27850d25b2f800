using System;

namespace RP {
    /// <summary>
    /// A <see cref="Version"/> that also has a name.
    /// </summary>
    internal class NamedVersion {
        /// <summary>
        /// Initializes a new instance of the <see cref="NamedVersion"/> class.
        /// </summary>
        /// <param name="name">A name for the version. Typically the application name.</param>
        /// <param name="version">A <see cref="Version"/> object for the version.</param>
        public NamedVersion(string name, Version version) {
            // Both values are stored as given, and null is not rejected.
            this.name = name;
            this.version = version;
        }

        #region Public Properties

        /// <summary>
        /// Gets the version name.
        /// </summary>
        /// <value>A string containing a name.</value>
        public string Name {
            get { return name; }
        }

        /// <summary>
        /// Gets the encapsulated <see cref="Version"/> object.
        /// </summary>
        /// <value>A <see cref="Version"/> object.</value>
        public Version Version {
            get { return version; }
        }

        #endregion

        private readonly string name;
        private readonly Version version;
    }
}
