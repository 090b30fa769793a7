/*
 * Base for strategies that hand loaded mementos to their storage clients. Subclasses choose the
 * order, and each application goes through SetClientLoadMemento, which applies a memento only when
 * its runtime type equals the client's declared memento type.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.SettingsFileStorage.Client;
using PRIRORA.Severity;

namespace PRIRORA.SettingsFileStorage
{
    public abstract class MementoDataApplier
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MementoDataApplier", SourceLevels.Information);

        public abstract void ApplyMementoDataToClients(
            Dictionary<StorageClient, ClientMemento> clientToMementoDictionary, int mementoFileVersion,
            int currentFileVersion);

        protected void SetClientLoadMemento(StorageClient client, ClientMemento memento, int mementoFileVersion,
            int currentFileVersion)
        {
            s_trace.TraceEvent(TraceEventType.Information,
                string.Format("SetClientLoadMemento setting client {0} with memento {1} ver {2}", client.Name(),
                    memento.GetType(), mementoFileVersion));
            // This is exact type equality, not assignability, so a subclass of the expected
            // memento type is rejected. The mismatch is only traced, so the client is left unset
            // and no exception propagates.
            if (client.ClientMementoType == memento.GetType())
                client.SetLoadMemento(memento, mementoFileVersion, currentFileVersion);
            else
                s_trace.TraceEvent(TraceEventType.Error,
                    string.Format(
                        "SetClientLoadMemento this memento of type {0} could not be applied to client with memento type {1}",
                        memento.GetType(), client.ClientMementoType));
        }
    }
}
