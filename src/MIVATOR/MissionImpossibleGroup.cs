namespace MIVATOR
{
    /// <summary>
    /// The Xtreme mode's objects.
    /// </summary>
    public class MissionImpossibleGroup : ChallengeModeGroup<MissionImpossibleGroup>
    {
    }
}
