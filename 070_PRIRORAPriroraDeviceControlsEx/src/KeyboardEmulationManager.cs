using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.PriroraDeviceControlsEx
{
    /// <summary>
    /// Types key sequences through a tile emulating a keyboard: each key command is held and then
    /// released, after the delay it asks for. Sequences are typed in turn on one worker thread, so
    /// their delays hold up neither the assigner nor each other's keys.
    /// </summary>
    public class KeyboardEmulationManager
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(KeyboardEmulationManager), SourceLevels.Warning);

        private readonly IManagesKeyboardEmulation m_keyboardEmulator;
        private readonly BlockingCollection<(IReadOnlyList<HidKeyCommand> Sequence, int? TileId)> m_sequences =
            new BlockingCollection<(IReadOnlyList<HidKeyCommand> Sequence, int? TileId)>();

        /// <summary>
        /// The one the program made; soft keys type through it.
        /// </summary>
        public static KeyboardEmulationManager Instance { get; private set; }

        public KeyboardEmulationManager(IManagesKeyboardEmulation keyboardEmulator)
        {
            m_keyboardEmulator = keyboardEmulator;
            var thread = new Thread(TypeSequences) { IsBackground = true, Name = nameof(KeyboardEmulationManager) };
            ThreadManager.Add(thread);
            thread.Start();
            Instance = this;
        }

        /// <summary>
        /// With no tile id, the keys go to whichever tile the tile manager picks.
        /// </summary>
        public void SendKeySequence(IReadOnlyList<HidKeyCommand> keySequence, int? tileId = null)
        {
            if (keySequence == null || keySequence.Count == 0)
            {
                return;
            }
            m_sequences.Add((keySequence, tileId));
        }

        private void TypeSequences()
        {
            ThreadManager.Add((string)null);
            foreach (var (sequence, tileId) in m_sequences.GetConsumingEnumerable())
            {
                try
                {
                    foreach (HidKeyCommand keyCommand in sequence)
                    {
                        if (keyCommand.MsDelayBefore > 0)
                        {
                            Thread.Sleep(keyCommand.MsDelayBefore);
                        }
                        m_keyboardEmulator.SendKeyStateToDevice(new PriroraDeviceKeyboardState(keyCommand.Modifiers, keyCommand.HidKeyCode), tileId);
                        m_keyboardEmulator.SendKeyStateToDevice(PriroraDeviceKeyboardState.AllReleased, tileId);
                    }
                }
                catch (Exception ex)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"Typing a key sequence failed: {ex}");
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the pointer and clicks through a tile emulating a mouse.
    /// </summary>
    public class MouseEmulationManager
    {
        private readonly IManagesMouseEmulator m_mouseEmulator;

        public static MouseEmulationManager Instance { get; private set; }

        public MouseEmulationManager(IManagesMouseEmulator mouseEmulator)
        {
            m_mouseEmulator = mouseEmulator;
            Instance = this;
        }

        public void SendMouseState(PriroraDeviceMouseState mouseState)
        {
            m_mouseEmulator.SendMouseStateToDevice(mouseState);
        }
    }
}
