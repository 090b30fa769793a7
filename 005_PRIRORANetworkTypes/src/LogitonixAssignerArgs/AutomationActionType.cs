/*
 * Marks whether an automation action starts or ends; Started and Ended equal values 0 and 1.
 */
namespace PRIRORA.NetworkTypes.LogitonixAssignerArgs
{
    public enum AutomationActionType
    {
        AAT_AutomationActionStart,
        AAT_AutomationActionEnd,

        // Names the later parts (026) use.

        Started = AAT_AutomationActionStart,
        Ended = AAT_AutomationActionEnd,
    }
}
