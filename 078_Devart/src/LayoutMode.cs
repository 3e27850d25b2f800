/// <summary>
/// Two-state layout mode switch: Off is 0 and On is 1.
/// </summary>
internal enum LayoutMode
{
    Off,
    On
}
