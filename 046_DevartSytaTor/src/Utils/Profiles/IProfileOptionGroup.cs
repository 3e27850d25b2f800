/*
 * Describes a disposable, enumerable group of option profiles that exposes one settable active
 * profile and two ways to create a profile. It also declares an ActiveProfileChanged event
 * carrying ActiveProfileChangedEventArgs.
 */
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.Utils.Profiles
{
    public interface IProfileOptionGroup : IEnumerable<OptionProfile>, IDisposable
    {
        #region Public members

        OptionProfile ActiveProfile { get; set; }

        T CreateProfile<T>() where T : OptionProfile;
        OptionProfile CreateProfile();

        #endregion

        #region Public events

        event EventHandler<ActiveProfileChangedEventArgs> ActiveProfileChanged;

        #endregion
    }
}
