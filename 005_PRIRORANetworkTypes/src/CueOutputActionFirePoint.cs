namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Says when a cue output action fires relative to a scene recall; Unknown is 0.
    /// </summary>
    public enum CueOutputActionFirePoint
    {
        Unknown,
        AfterSceneRecall,
        BeforeSceneRecall,
        SceneEnd
    }
}
