namespace PRIRORA.LgxProperties
{
    /// <summary>
    /// Names the second argument of SetValue: Always sends the value to the property's listeners
    /// even when it has not changed.
    /// </summary>
    public static class TransmitOverNetwork
    {
        public const bool Always = true;
    }
}
