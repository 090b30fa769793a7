namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    /// <summary>
    /// Processing blocks which configure the output mode of their audio data based on their settings should
    /// implement this.  For example, a block which injects common mode noise should become mono when it stops
    /// injecting, so that it doesn't add unwanted stereo motion to the downstream audio.
    /// 
    /// This is an example of the hybrid mono/stereo approach.  The beginning of the audio chain can become
    /// mono, and will continue to declare their output mode to downstream blocks.  Therefore, only blocks
    /// creating mono effects need to implement IConfiguresOutputMode - the downstream stereo blocks will
    /// behave properly on their own.
    /// </summary>
    internal interface IConfiguresOutputMode
    {
        /// <summary>
        /// True makes the output behave as mono and false as stereo; downstream blocks follow the
        /// mode this block declares.
        /// </summary>
        void SetOutputToBehaveAsMono(bool behaveAsMono);
    }
}
