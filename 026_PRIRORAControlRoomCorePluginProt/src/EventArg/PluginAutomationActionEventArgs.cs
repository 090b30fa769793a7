/*
 * Carries one automation action type, start or end, between the plugin and the core.
 * GetAsAssignerArgs passes the type into the AutomationActionEventArgs constructor, so
 * FillAssignerArgsMembers has nothing left to copy. ConfigureFromAssignerArgs reads the type back.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
    [ProtoContract]
    public class PluginAutomationActionEventArgs : PluginDataBridge
    {
        /// <summary>
        /// Prebuilt instances for the two action types, so callers need not construct their own.
        /// </summary>
        public static readonly PluginAutomationActionEventArgs AutomatedActionStart = new PluginAutomationActionEventArgs { m_automationActionEvent = AutomationActionType.AAT_AutomationActionStart};
        public static readonly PluginAutomationActionEventArgs AutomatedActionEnd = new PluginAutomationActionEventArgs { m_automationActionEvent = AutomationActionType.AAT_AutomationActionEnd};

        [DataMember]
        [ProtoMember(1)]
        AutomationActionType m_automationActionEvent;

        public override AssignerArgs GetAsAssignerArgs()
        {
            AutomationActionEventArgs res = new AutomationActionEventArgs(m_automationActionEvent);

            FillAssignerArgsMembers(res);

            return res;
        }

        public override void ConfigureFromAssignerArgs(AssignerArgs args)
        {
            // Any other AssignerArgs type leaves the current action type unchanged.
            if (args is AutomationActionEventArgs convAssignerArgs)
            {
                m_automationActionEvent = convAssignerArgs.ActionType;
            }
        }

        /// <summary>
        /// Empty because the action type is already set through the constructor in
        /// GetAsAssignerArgs.
        /// </summary>
        public override void FillAssignerArgsMembers(AssignerArgs toFill) { }
    }
}
