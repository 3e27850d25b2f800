/*
 * Describes a profile's outcome as a status kind plus an optional description. IsOK is true only
 * for Valid, and the shared OK instance has a null description.
 */
namespace Devart.SytaTor.Utils.Profiles
{
	public class ProfileStatus
	{
		public static readonly ProfileStatus OK = new ProfileStatus(StatusKind.Valid, null);

		public ProfileStatus(StatusKind kind, string description)
		{
			this.Kind = kind;
			this.Description = description;
		}

		public bool IsOK
		{
			get { return this.Kind == StatusKind.Valid; }
		}

		public StatusKind Kind { get; private set; }

		public string Description { get; private set; }

		public enum StatusKind
		{
			Valid,

			DoesNoExist,

			InvalidPath,

			PathTooLong,

			UnauthorizedAccess,

			FileCorrupted
		}

	}
}
