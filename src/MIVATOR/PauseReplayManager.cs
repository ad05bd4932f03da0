namespace MIVATOR
{
    /// <summary>
    /// The ride's recorder for the pause replay; a level keeps the one it finds.
    /// </summary>
    public class PauseReplayManager : UnitySingleton<PauseReplayManager>
    {
    }
}
