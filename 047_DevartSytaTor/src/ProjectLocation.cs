using System;
using Devart.Shell;

namespace Devart.SytaTor
{
	/// <summary>
	/// Contains information on the location in a project item within a specific solution.
	/// </summary>
    public class ProjectLocation : Location
    {
        /// <summary>
        /// Identifies the file within the solution that the base location names.
        /// </summary>
        private readonly string _fileMoniker;

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectLocation"/> class.
		/// </summary>
		/// <param name="moniker">Solution moniker to store.</param>
		/// <param name="fileMoniker">File moniker to store.</param>
		/// <param name="providerId">Solution provider ID to store.</param>
        public ProjectLocation(string moniker, string fileMoniker, Guid providerId)
			: this(LocationType.File, moniker, fileMoniker, providerId)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectLocation"/> class.
		/// </summary>
		/// <param name="type">Type of the item.</param>
		/// <param name="moniker">Solution moniker to store.</param>
		/// <param name="fileMoniker">File moniker to store.</param>
		/// <param name="providerId">Solution provider ID to store.</param>
        public ProjectLocation(LocationType type, string moniker, string fileMoniker, Guid providerId)
            : base(type, moniker, providerId)
        {
            _fileMoniker = fileMoniker;
        }

		/// <summary>
		/// Gets the file moniker.
		/// </summary>
		/// <value>A string value, representing the file moniker.</value>
        public string FileMoniker
        {
			get { return _fileMoniker; }
        }

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"/> to compare with the current instance.</param>
		/// <returns>True if the specified <see cref="System.Object"/> is equal to this instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // The base check is done first; the code below depends on it to make the cast to
            // ProjectLocation succeed.
            var sourceEquals = base.Equals(obj);
            if (!sourceEquals)
                return false;
            var location = (ProjectLocation)obj;
            // Monikers are compared with ordinal, case-sensitive string equality.
            return location.FileMoniker == FileMoniker;
        }

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
		/// </returns>
        public override int GetHashCode()
        {
            // Combines both parts, so locations that differ only by file usually land in different
            // buckets.
            return base.GetHashCode() + FileMoniker.GetHashCode();
        }
    }
}
