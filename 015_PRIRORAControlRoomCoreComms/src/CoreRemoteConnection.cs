/*
 * Routes incoming messages to the NotificationManager singleton: command invocations, registration
 * and removal of property notifications, and property value updates, with every other message type
 * passed to the base class. Both registration and removal pass this connection together with the
 * current TargetViewModelVersion, so a different version between the two calls hands the manager a
 * different version.
 */
using System;
using System.IO;
using System.Net.Sockets;

using PRIRORA.LgxProperties;

using PRIRORA.DrameTia;

using PRIRORA.PropertyNotification;

using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Comms
{
    using System.Collections.Generic;

    public class CoreRemoteConnection : RemoteConnection
    {
        protected CoreRemoteConnection(
            string instanceName,
            Socket connection,
            bool useHeartbeatTimer,
            bool timeOutIfWeDontReceiveHeartbeats = false,
            List<string> supportedFeatures = null)
        : base(instanceName, connection, useHeartbeatTimer, timeOutIfWeDontReceiveHeartbeats, supportedFeatures)
        {
        }

        /// <summary>
        /// Defaults to 0 until a subclass sets it, and goes with each register and unregister
        /// request.
        /// </summary>
        protected ushort TargetViewModelVersion { get; set; }

        /// <inheritdoc />
        protected override void HandleMessage(
            EMessageEventType messageType,
            long hashId,
            MemoryStream protobufData)
        {
            switch (messageType)
            {
                case EMessageEventType.EMET_CallInvokeFor:
                    InvokeCommand(protobufData);
                    break;
                case EMessageEventType.EMET_RegisterForNotifications:
                    RegisterForNotifications(protobufData);
                    break;
                case EMessageEventType.EMET_UnregisterForNotifications:
                    // Removal is keyed by the hashId from the message header, and the payload is
                    // ignored.
                    UnregisterForNotifications(hashId);
                    break;
                case EMessageEventType.EMET_ValueUpdate:
                    // hashId identifies the target property; the payload stream is handed on
                    // unparsed.
                    ProcessLgxPropertyValueChangedMsg(hashId, protobufData);
                    break;
                default:
                    base.HandleMessage(messageType, hashId, protobufData);
                    break;
            }
        }

        private static void InvokeCommand(MemoryStream stream)
        {
            // The payload is a protobuf-serialized LgxProperty<string> whose value is the method
            // text passed to InvokeMethod.
            LgxProperty<string> commandProperty = ProtoBuf.Serializer.Deserialize<LgxProperty<string>>(stream);

            Singleton<NotificationManager>.Instance.InvokeMethod(commandProperty.GetValue());
        }

        private void RegisterForNotifications(MemoryStream stream)
        {
            // Need to find out what ViewModel is requesting the notifications and provide a notification to the notification manager.
            // Store information in the register for the connection.
            LgxProperty<string> vmPropertyPath = ProtoBuf.Serializer.Deserialize<LgxProperty<string>>(stream);

            // A null deserialization result means no registration is made, with nothing logged.
            if (vmPropertyPath != null)
            {
                string path = vmPropertyPath.GetValue();
                Singleton<NotificationManager>.Instance.RegisterDependency(this, TargetViewModelVersion, new VmPath(path));
            }
        }

        private void UnregisterForNotifications(long hashId)
        {
            Singleton<NotificationManager>.Instance.UnregisterDependency(this, TargetViewModelVersion, hashId);
        }

        private static void ProcessLgxPropertyValueChangedMsg(
            long targetHash,
            MemoryStream stream)
        {
            Singleton<NotificationManager>.Instance.SetPropertyValue(targetHash, stream);
        }

        /// <summary>
        /// Authorisation triggers no extra work for this connection type.
        /// </summary>
        protected override void OnAuthorised()
        {
        }

        /// <inheritdoc />
        public override void Show(string preamble)
        {
            // The version line is printed before the base class's lines, with the same preamble.
            Console.WriteLine($"{preamble}Target ViewModel Version: {TargetViewModelVersion}");
            base.Show(preamble);
        }
    }
}
