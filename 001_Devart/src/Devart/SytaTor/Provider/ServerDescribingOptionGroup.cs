/*
 * Empty abstract option group tagged with the ServerDescribing group name.
 */
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor.Provider;

[OptionGroup(Name = "ServerDescribing")]
public abstract class ServerDescribingOptionGroup : OptionGroup
{
}
