/*
 * Pairs a status kind with an optional description in an immutable object. IsOK holds only for
 * Valid, and the shared OK instance carries a null description.
 */
namespace Devart.SytaTor.Utils.Profiles
{
	public class ProfileStatus
	{
		public enum StatusKind
		{
			/// <summary>
			/// Valid is the only kind for which IsOK is true.
			/// </summary>
			Valid,
			DoesNoExist,
			InvalidPath,
			PathTooLong,
			UnauthorizedAccess,
			FileCorrupted
		}

		readonly StatusKind _kind;
		readonly string _description;

		public ProfileStatus(StatusKind kind, string description)
		{
			_kind = kind;
			_description = description;
		}

		public bool IsOK
		{
			get { return Kind == StatusKind.Valid; }
		}

		public StatusKind Kind
		{
			get { return _kind; }
		}

		public string Description
		{
			get { return _description; }
		}

		public static readonly ProfileStatus OK = new ProfileStatus(StatusKind.Valid, null);

	}
}
