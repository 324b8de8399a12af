namespace Assets.Scripts.Game
{
    // Where the play-time clock of the current game stands; kept in the database as its number.
    public enum DurationState
    {
        NOT_RUNNING = 0,
        RUNNING = 1,
        PAUSED = 2,
        STOPPED = 3
    }
}
