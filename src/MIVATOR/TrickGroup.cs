namespace MIVATOR
{
    /// <summary>
    /// The Trick mode's objects.
    /// </summary>
    public class TrickGroup : ChallengeModeGroup<TrickGroup>
    {
    }
}
