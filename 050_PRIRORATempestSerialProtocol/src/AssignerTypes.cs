namespace PRIRORA.TempestSerialProtocol
{
    public static class AssignerTypes
    {
        /// <summary>
        /// The way an event assigner control's values travel. The tile screen controls take
        /// FromPro as their regular; the same screen code writes it out as "/* from pro */ 1".
        /// </summary>
        public enum EventAssignerDirection
        {
            FromPro = 1,
        }
    }
}
