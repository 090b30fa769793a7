namespace PRIRORA.LgxProperties
{
    /// <summary>
    /// Names of view model properties the GUI looks up by path, each the same as the property's
    /// own name.
    /// </summary>
    public static class PropertyName
    {
        public const string DestinationSlot = nameof(DestinationSlot);
        public const string MeterDataType = nameof(MeterDataType);
        public const string NumChannelStripSlots = nameof(NumChannelStripSlots);
        public const string NumEnabledValues = nameof(NumEnabledValues);
        public const string NumMeterPluginSlots = nameof(NumMeterPluginSlots);
        public const string SourceSlot = nameof(SourceSlot);
    }
}
