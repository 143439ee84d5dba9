/// <summary>
/// What VideoPlaybackScript_Alt reports to its load callback.
/// </summary>
public enum VideoPlayStat
{
    LoadSuccess,
    LoadFailed,
    ReadyToPlay
}
