using System;
using Devart.Shell;

namespace fE2I
{
  /// <summary>
  /// Called when reading, writing or resetting a settings entry fails; setting cancel stops the
  /// whole operation.
  /// </summary>
  internal delegate void mQpb(mQ98 setting, IUserSettings controller, Exception error, ref bool cancel);
}
