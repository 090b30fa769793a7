/*
 * Connects a DSP message channel to one tile, chosen by type and 1-based index from the device
 * manager, sending outgoing messages through it and passing its payloads back to the base class.
 * The constructor looks for the tile right away and, if it is absent, keeps listening to
 * TileCreated until it appears; binding to the tile happens once, under a lock, and then stops
 * that listening. Connection state is one flag: it is set true by InitComplete (or by the tile
 * already being connected when bound), cleared when a ConnectionChanged check finds the tile
 * disconnected, and each change is reported through SetDspConnected.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.SimpleControlProtocol.Connection;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.DeviceManagement;
using PRIRORA.DravaTra;

namespace PRIRORA.ControlRoomCore.Tiles.DspComms.Connection
{
    /// <summary>
    ///     Managed-side DSP connection class.
    ///     This is the part of the managed DSP connection in charge of sending and receiving messages to and from the
    ///     Logitonix tile.
    /// </summary>
    public class LogitonixTileDspConnection : DspConnection
    {
        /// <summary>
        /// Tile type and index are fixed at construction and used in every lookup and trace
        /// message.
        /// </summary>
        private readonly PRIRORA.NetworkTypes.TileType m_tileType;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LogitonixTileDspConnection", SourceLevels.Information);
        private readonly int m_tileIndex   ;
        private readonly object m_subscribeLock = new object();
        private EvratixTile m_logitonixTile;
        private readonly byte m_sendMessageCode;
        private readonly byte m_receiveMessageCode;
        /// <summary>
        /// Shared by all instances and incremented atomically, so each queued send gets its own
        /// number in its label.
        /// </summary>
        private static int s_bodge;

        private bool m_tileConnectedAndReady;

        public LogitonixTileDspConnection(TileType tileType, int tileIndex, byte sendMessageCode, byte receiveMessageCode,
            int minSupportedDspMajorVersion, int maxSupportedDspMajorVersion) :
            base(minSupportedDspMajorVersion, maxSupportedDspMajorVersion)
        {
            m_tileType = tileType;
            m_tileIndex = tileIndex;
            m_sendMessageCode = sendMessageCode;
            m_receiveMessageCode = receiveMessageCode;
            m_tileConnectedAndReady = false;

            // Subscribing before the first search means a tile created after the search is still
            // picked up; binding removes this handler again.
            PriroraDeviceManager.Instance.TileCreated += TileCreated;

            bool found = CheckForTile();

            s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("{0} {1} tile for index {2} init time.", found ? "Found" : "Did not find", tileType, tileIndex));
        }

        private bool CheckForTile()
        {
            // Searches only while no tile is bound, so repeated TileCreated events after binding
            // cost nothing.
            if (m_logitonixTile == null)
            {
                var tile = FindTile();
                if (tile != null)
                {
                    SetAndSubscribeToTile(tile);
                }
            }
            return m_logitonixTile != null;
        }

        private void CheckConnectedAndUpdateConnectedAndReady()
        {
            var connectedAndReady = m_tileConnectedAndReady;
            // Only clears the flag; setting it true is left to InitComplete and to binding.
            // Example: ready true, tile drops, IsConnected false, flag false,
            // SetDspConnected(false); when it reconnects, the flag stays false until InitComplete
            // fires.
            if (m_logitonixTile.IsConnected == false)
            {
                m_tileConnectedAndReady = false;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"CheckConnectedAndUpdateConnectedAndReady: Last connected & ready state {connectedAndReady} new connected & ready state {m_tileConnectedAndReady}");
            if (connectedAndReady != m_tileConnectedAndReady)
            {
                SetDspConnected(m_tileConnectedAndReady);
            }
        }

        private void SetAndSubscribeToTile(EvratixTile tile)
        {
            // The lock and null check make binding happen once even if the constructor and a
            // TileCreated event race; a second call only logs an error.
            lock (m_subscribeLock)
            {
                if (m_logitonixTile == null)
                {
                    m_logitonixTile = tile;
                    if (m_logitonixTile != null)
                    {
                        m_logitonixTile.RegisterSpcpDataHandler(ReceiveMessage);

                        m_logitonixTile.ConnectionChanged += TileConnectionChanged;
                        m_logitonixTile.InitComplete += InitComplete;

                        PriroraDeviceManager.Instance.TileCreated -= TileCreated;

                        // The flag starts false, so a DSP connection is reported here only when
                        // the tile is already connected at binding time.
                        m_tileConnectedAndReady = m_logitonixTile.IsConnected;
                        if (m_tileConnectedAndReady)
                        {
                            SetDspConnected(m_tileConnectedAndReady);
                        }
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"SetAndSubscribeToTile: Called with a null tile!");
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"SetAndSubscribeToTile: Tile {m_tileType} index {m_tileIndex} was already set and subscribed to!");
                }
            }
        }

        private void InitComplete(object sender, EventArgs e)
        {
            var connectedAndReady = m_tileConnectedAndReady;
            m_tileConnectedAndReady = true;
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"InitComplete: Last connected & ready state {connectedAndReady} new connected & ready state {m_tileConnectedAndReady}");
            if (connectedAndReady != m_tileConnectedAndReady)
            {
                SetDspConnected(m_tileConnectedAndReady);
            }
        }

        private void TileConnectionChanged(object sender, EventArgs e)
        {
            CheckConnectedAndUpdateConnectedAndReady();
        }

        private EvratixTile FindTile()
        {
            System.Collections.Generic.List<PriroraDevice> tiles = ((EvratixTileManager)PriroraDeviceManager.Instance).GetDevicesOfType(m_tileType);
            
            // Index is 1-based: with two tiles of this type, index 2 selects tiles[1] and index 3
            // returns null.
            if (tiles.Count < m_tileIndex)
                return null;

            return (EvratixTile)tiles[m_tileIndex - 1];
        }

        private void TileCreated(object sender, TileValueEventArgs e)
        {
            if (CheckForTile())
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("TileCreated: Tile {0} index {1} found after init.", m_tileType, m_tileIndex));
            }
        }

        /// <summary>
        /// Send a dsp-connection (Simple Control protocol) message to the dsp. 
        /// </summary>
        /// <param name="dspMessage">Should derive from DspMessage. It is disposed once its data
        /// has been copied into the outgoing message.</param>
        public override void SendMessage(DspMessage dspMessage)
        {
            // The TxMessage comes from Allocate and must either be handed to QueueForSend or given
            // back with Return, as the two branches below do.
            TxMessage message = TxMessage.Allocate(m_sendMessageCode);
            message.AddBuffer(dspMessage.GetData());
            message.End();

            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "SendMessage: Sending {0}", message);
            }

            // Disposed as soon as its data has been added, whether or not a tile is available to
            // send to.
            dspMessage.Dispose();

            if (m_logitonixTile != null)
            {
                m_logitonixTile.QueueForSend($"DSP DATA {Interlocked.Increment( ref s_bodge )}", message, false);
            }
            else
            {
                TxMessage.Return(message);
            }
        }

        private void ReceiveMessage(PRIRORA.TempestSerialProtocol.RxMessage rxMessage)
        {
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "ReceiveMessage: Received {0}", rxMessage);
            }

            // Copies exactly PayloadLength bytes into a new array, so the base handler receives a
            // buffer sized to the payload and separate from rxMessage.
            var buffer = new byte[rxMessage.PayloadLength];
            System.Array.Copy(rxMessage.PayloadBuffer, buffer, rxMessage.PayloadLength);

            ReceiveMessage(buffer);
        }
    }
}
