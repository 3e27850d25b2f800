/*
 * An exception that pairs its message with a VaultErrorCode, which is read back through ErrorCode.
 */
namespace VersionControl.Vault
{
    using System;

    internal class VaultException : Exception
    {
        private readonly VaultErrorCode errorCode;

        public VaultException(string message, VaultErrorCode errorCode = default)
            : base(message)
        {
            this.errorCode = errorCode;
        }

        /// <summary>
        /// The error code isn't set here, so ErrorCode returns the enum's default value.
        /// </summary>
        public VaultException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public VaultErrorCode ErrorCode => errorCode;
    }
}
