namespace PRIRORA.NetworkTypes
{        
    /// <summary>
    /// The different automation types, each is a single bit. Reusing automation mode causes compatibility problems in C#.
    /// </summary>
    public enum AutomationSceneRecallMode
    {
        /// <summary>
        /// The original recall type where all scenes are individually recalled.
        /// </summary>
        Simple = 0,

        /// <summary>
        /// The rolled up type where scenes with parents are used as the root level scene.
        /// All child scenes of this level are recalled in batch.
        /// </summary>
        RolledUp = 1,
    }
}
