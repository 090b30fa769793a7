namespace PRIRORA.NetworkTypes.LogitonixAssignerArgs
{
    /// <summary>
    /// Start is the zero value, so an unset action reads as Start.
    /// </summary>
    public enum AutomationActionType
    {
        AAT_AutomationActionStart,
        AAT_AutomationActionEnd
    }
}
