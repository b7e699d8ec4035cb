// Where a battle was started from, as the analytics report it.
public enum EBattleOrigin
{
    INTRO_VIDEO_SKIPPED
}
