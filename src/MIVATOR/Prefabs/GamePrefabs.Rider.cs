namespace MIVATOR
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// The rider rig (Characters/...) and the bike parts (Customization/...).
        /// </summary>
        static partial void registerRider()
        {
        }
    }
}
