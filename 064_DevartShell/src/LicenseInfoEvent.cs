/*
 * Defines a payload of user, avatar, subscription and license details, and an event type that
 * carries it. LicenseInfoEventArgs takes every value in its constructor and exposes each through a
 * property with a public getter and a private setter. LicenseInfoEvent adds nothing to its base
 * beyond fixing that payload type, so subscribers receive a LicenseInfoEventArgs.
 */
using Devart.Shell;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Devart.Shell
{
    public partial class LicenseInfoEventArgs
    {
        /// <summary>
        /// These backing fields are written only through the private setters, so after construction
        /// only code inside the class can change them.
        /// </summary>
        private string user;
        private string email;
        private Image avatarLarge;
        private Image avatarSmall;
        private string subscriptionText;
        private bool subscriptionExpired;
        private bool isLicensed;

        /// <summary>
        /// Arguments are positional. subscriptionExpired and isLicensed are adjacent bools, and the
        /// two Image arguments are adjacent too, so swapping either pair still compiles but fills
        /// the wrong properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseInfoEventArgs(string user, string email, string subscription, bool subscriptionExpired, bool isLicensed, Image avatarLarge, Image avatarSmall)
        {
            // No argument is checked: a null name, email, text or image is stored as is, and
            // readers must allow for it.
            this.User = user;
            this.Email = email;
            this.AvatarLarge = avatarLarge;
            this.AvatarSmall = avatarSmall;
            this.IsLicensed = isLicensed;
            // The subscription argument is stored as SubscriptionText, kept separate from the
            // SubscriptionExpired flag set on the next line.
            this.SubscriptionText = subscription;
            this.SubscriptionExpired = subscriptionExpired;
        }

        public string User
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return user;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                user = value;
            }
        }
        public string Email
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return email;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                email = value;
            }
        }
        public Image AvatarLarge
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return avatarLarge;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                avatarLarge = value;
            }
        }
        public Image AvatarSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return avatarSmall;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                avatarSmall = value;
            }
        }
        public string SubscriptionText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return subscriptionText;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                subscriptionText = value;
            }
        }
        public bool SubscriptionExpired
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return subscriptionExpired;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                subscriptionExpired = value;
            }
        }
        /// <summary>
        /// IsLicensed is set independently of SubscriptionExpired. The class never derives one from
        /// the other, so any combination of the two can occur.
        /// </summary>
        public bool IsLicensed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return isLicensed;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                isLicensed = value;
            }
        }
    }

    /// <summary>
    /// The empty constructor only calls the base. The generic argument alone ties this event to its
    /// payload.
    /// </summary>
    public class LicenseInfoEvent : CompositePresentationEvent<LicenseInfoEventArgs>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseInfoEvent():base()
        {
        }
    }
}
