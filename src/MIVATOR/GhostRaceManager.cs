namespace MIVATOR
{
    /// <summary>
    /// The ghost race of a VS challenge; a level checks for one and spawns none.
    /// </summary>
    public class GhostRaceManager : UnitySingleton<GhostRaceManager>
    {
    }
}
