namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Reason the application is shutting down.
    /// </summary>
    public enum ShutdownSource
    {
        /// <summary>
        /// Unknown source.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Shutdown from the SystemStartSequencer
        /// </summary>
        SystemStartSequencer,

        /// <summary>
        /// Shutdown due to session ending e.g. User logout
        /// </summary>
        SessionEnding,

        /// <summary>
        /// Shutdown due to the user Selecting shut down in Start menu
        /// </summary>
        UserShutDown,

        /// <summary>
        /// Another instance of the software was started and multiple instances are forbidden.
        /// </summary>
        MultipleInstancesForbidden,

        CmdLine,

        Console,

        AssemblyLoadContext,

        NormalUserShutdown
    }
}
