/*
 * Links the base DspConnection to one Evratix tile, chosen by tile type and a 1-based index among
 * the devices of that type. The constructor subscribes to the device manager's TileCreated event
 * and searches once. If the tile is missing, every later TileCreated repeats the search until the
 * tile is found, and then it unsubscribes. Once a tile is set, its data handler, ConnectionChanged
 * and InitComplete events drive a connected-and-ready flag, and SetDspConnected is called only
 * when that flag changes. Outgoing DSP messages are wrapped in a TxMessage and queued on the tile,
 * and incoming payloads are copied out and passed to the byte-array ReceiveMessage overload.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Assigner;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.DeviceManagement;
using PRIRORA.IxmeZo.Connection;
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.DravaTra;


namespace PRIRORA.DravaTra.DspComms.Connection
{
    public class EvratixTileDspConnection : DspConnection
    {
        private readonly TileType m_tileType;
        /// <summary>
        /// FindTile treats this as 1-based: an index of 2 selects devices[1], the second device of
        /// m_tileType.
        /// </summary>
        private readonly int m_tileIndex;
        private EvratixTile m_evratixTile;
        /// <summary>
        /// Guards the check-and-set in SetAndSubscribeToTile, so a constructor search and a
        /// TileCreated callback racing each other cannot both subscribe handlers to the tile.
        /// </summary>
        private readonly Object m_subscribeLock = new Object();
        private readonly byte m_sendMessageCode;
        private readonly byte m_receiveMessageCode;
        /// <summary>
        /// Set true only by InitComplete, and cleared when the tile reports it is not connected.
        /// Its previous value is compared so that SetDspConnected fires only on a change.
        /// </summary>
        private bool m_tileConnectedAndReady;
        
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EvratixTileDspConnection", SourceLevels.Information);
        /// <summary>
        /// Static, so the counter is shared by every instance. Interlocked makes each queued send
        /// get a distinct "DSP DATA n" label.
        /// </summary>
        private static int s_bodge;

        public EvratixTileDspConnection(TileType tileType, int tileIndex, byte sendMessageCode, byte receiveMessageCode, int minSupportedDspMajorVersion, int maxSupportedDspMajorVersion)
            : base(minSupportedDspMajorVersion, maxSupportedDspMajorVersion)
        {
            m_tileType = tileType;
            m_tileIndex = tileIndex;
            m_sendMessageCode = sendMessageCode;
            m_receiveMessageCode = receiveMessageCode;
            m_tileConnectedAndReady = false;

            // Subscribing before the search means a tile created between the search and the
            // subscription still raises TileCreated and is not missed.
            PriroraDeviceManager.Instance.TileCreated += TileCreated;

            bool foundTile = CheckForTile();
            s_trace.TraceEvent(TraceEventType.Information, 0, String.Format("{0} {1} tile for index {2} init time.", foundTile ? "Found" : "Did not find", tileType, tileIndex));
        }

        /// <summary>
        /// Returns true if the tile has been found.
        /// </summary>
        private bool CheckForTile()
        {
            // Once a tile is set, no further search is made and the method simply returns true.
            if (m_evratixTile == null)
            {
                EvratixTile tile = FindTile();
                if (tile != null)
                {
                    SetAndSubscribeToTile(tile);
                }
            }

            return m_evratixTile != null;
        }


        /// <summary>
        /// Triggers a conection state change event if the state changes. 
        /// </summary>
        private void CheckConnectedAndUpdateConnectedAndReady()
        {
            bool lastTileConnectedAndReadyState = m_tileConnectedAndReady;

            // This path can only clear the flag. After a reconnect, the connection is reported
            // ready again only when InitComplete fires.
            if (!m_evratixTile.IsConnected)
            {
                m_tileConnectedAndReady = false;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0, String.Format("CheckConnectedAndUpdateConnectedAndReady: Last connected & ready state {0} new connected & ready state {1}", lastTileConnectedAndReadyState, m_tileConnectedAndReady));
            if (lastTileConnectedAndReadyState != m_tileConnectedAndReady)
            {
                SetDspConnected(m_tileConnectedAndReady);
            }
        }

        /// <summary>
        /// Remembers the tile and subscribes to it, unless a tile is already set.
        /// </summary>
        private void SetAndSubscribeToTile(EvratixTile tile)
        {
            lock (m_subscribeLock)
            {
                // A second caller finds the tile already set, logs an error, and the first tile
                // stays in use.
                if (m_evratixTile == null)
                {
                    m_evratixTile = tile;
                    if (m_evratixTile != null)
                    {
                        m_evratixTile.RegisterSpcpDataHandler(ReceiveMessage);
                        m_evratixTile.ConnectionChanged += TileConnectionChanged;
                        m_evratixTile.InitComplete += InitComplete;

                        // The tile is found, so further creation events are no longer needed.
                        PriroraDeviceManager.Instance.TileCreated -= TileCreated;

                        // In case the tile was connected before we hook into it.
                        m_tileConnectedAndReady = m_evratixTile.IsConnected;
                        // If the tile is not yet connected, nothing is reported here; the flag
                        // stays false until the tile's events change it.
                        if (m_tileConnectedAndReady)
                        {
                            SetDspConnected(m_tileConnectedAndReady);
                        }
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "SetAndSubscribeToTile: Called with a null tile!");
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, String.Format("SetAndSubscribeToTile: Tile {0} index {1} was already set and subscribed to!", m_tileType, m_tileIndex));
                }
            }
        }

        private void InitComplete(object sender, EventArgs e)
        {
            bool lastTileConnectedAndReadyState = m_tileConnectedAndReady;
            m_tileConnectedAndReady = true;

            s_trace.TraceEvent(TraceEventType.Verbose, 0, String.Format("InitComplete: Last connected & ready state {0} new connected & ready state {1}", lastTileConnectedAndReadyState, m_tileConnectedAndReady));

            if (lastTileConnectedAndReadyState != m_tileConnectedAndReady)
            {
                SetDspConnected(m_tileConnectedAndReady);
            }
        }

        private void TileConnectionChanged(object sender, EventArgs e)
        {
            CheckConnectedAndUpdateConnectedAndReady();
        }


        /// <summary>
        /// Searches for the tile that this connection expects.
        /// </summary>
        private EvratixTile FindTile()
        {
            List<PriroraDevice> devices = ((EvratixTileManager)PriroraDeviceManager.Instance).GetDevicesOfType(m_tileType);
            // With two devices of the type and an index of 3, Count 2 < 3 returns null; an index
            // of 2 passes and returns devices[1].
            if (devices.Count < m_tileIndex)
            {
                return null;
            }

            return (EvratixTile)devices[m_tileIndex - 1];
        }

        /// <summary>
        /// When the device manager tells us about a new tile call FindTile.
        /// </summary>
        private void TileCreated(object sender, TileValueEventArgs e)
        {
            if (CheckForTile())
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, String.Format("TileCreated: Tile {0} index {1} found after init.", m_tileType, m_tileIndex));
            }
        }


        /// <summary>
        /// Sends the DSPMessage over USB to the belonging Tile.
        /// </summary>
        /// <param name="dspMessage">The DSPMessage to send to the device.</param>
        public override void SendMessage(DspMessage dspMessage)
        {
            // The packet carries the send code and the message bytes, and is ended before tracing
            // so the trace shows the finished packet.
            TxMessage packet = TxMessage.Allocate(m_sendMessageCode);
            packet.AddBuffer(dspMessage.GetData());
            packet.End();

            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "SendMessage: Sending {0}", packet);
            }

            // The DSP message is disposed as soon as its data is in the packet, whether or not a
            // tile exists to send it.
            dspMessage.Dispose();

            //Only sends messages if the Tile is found
            if (m_evratixTile != null)
            {
                m_evratixTile.QueueForSend(String.Format("DSP DATA {0}", Interlocked.Increment(ref s_bodge)), packet, false);
            }
            else
            {
                // With no tile the message is dropped without any error, and the packet is handed
                // back through TxMessage.Return.
                TxMessage.Return(packet);
            }
        }

        private void ReceiveMessage(RxMessage rxMessage)
        {
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "ReceiveMessage: Received {0}", rxMessage);
            }

            // Convert to the format the ProcessReceiveMessage method expects.
            byte[] receivedData = new byte[rxMessage.PayloadLength];
            // Exactly PayloadLength bytes are copied, so the array passed on holds only the
            // payload.
            Array.Copy(rxMessage.PayloadBuffer, receivedData, rxMessage.PayloadLength);

            // This calls the byte-array overload, which is a different method from this one, so
            // there is no recursion.
            ReceiveMessage(receivedData);
        }
    }
}
