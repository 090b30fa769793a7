/*
 * Simulates a tile device that speaks a small DSP message protocol. Requests come in through
 * GetReturnMessage, where DSP payloads are unwrapped and decoded by DspSimulator. They are
 * answered from in-memory parameter tables, keyed by parameter number and then index, and wrapped
 * again in a tile frame with a checksum. Two one-shot timers that rearm themselves send meter
 * traffic nobody asked for: one rebuilds a meter frame each second with a single meter at full
 * scale, and the other sends the latest frame every 20 ms. While the device is open, terminal
 * commands let a user change any parameter, read-only ones included, and push the new value out
 * through the same return queue.
 */
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.ValdaRio;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// Opens a socket which generates an PRIRORA 12 Tile connection
    /// </summary>
    class Prirora12TestFakeTileConnection : TestFakeTileConnection
    {
        /// <summary>
        /// Due time of the one-shot pulse timer. Each pulse callback rearms it with this delay, so
        /// the highlighted meter moves on about once per second.
        /// </summary>
        private const int MetersPulseIntervalSeconds = 1;
        /// <summary>
        /// Delay before each send of the current meter frame. The tx callback rearms only after
        /// sending, so the real period is this delay plus the time the callback takes.
        /// </summary>
        private const int MetersTxIntervalMs = 20;
        /// <summary>
        /// Meter count written into each frame and the point where m_curMeterToPulse wraps.
        /// Changing it changes the frame length, which is 8 + 2 * NumMeters bytes.
        /// </summary>
        private const int NumMeters = 29; // Same as AES17, just happens to be.
        /// <summary>
        /// Major and minor version returned by GetProtocolVersionInfoMessage in reply to DSP
        /// message code 1.
        /// </summary>
        private const int ProtocolMajorVersion = 1;
        private const int ProtocolMinorVersion = 0;
        /// <summary>
        /// Major and minor version returned by GetDspVersionInfoMessage in reply to DSP message
        /// code 14.
        /// </summary>
        private const int DspMajorVersion = 1;
        private const int DspMinorVersion = 0;

        /// <summary>
        /// Shared by all instances. Gets warnings for unknown parameter numbers or indices, verbose
        /// lines for each decoded DSP message, and an error for unknown message codes.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Prirora12TestFakeTileConnection", SourceLevels.Information);
        /// <summary>
        /// Boolean parameters that both DSP code 4 and the SetBoolParam command can change. Numbers
        /// 1 to 3 have indices 0 to 3, and numbers 4 to 9 have only index 0. GetParam checks this
        /// table first, and when a number here has no matching index it returns null without trying
        /// any later table.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, bool>> m_writableBoolParameters = new Dictionary<int, Dictionary<int, bool>>
        {
            {
                1, new Dictionary<int, bool>
                {
                    {
                        0,
                        false
                    },
                    {
                        1,
                        true
                    },
                    {
                        2,
                        false
                    },
                    {
                        3,
                        true
                    }
                }
            },
            {
                2, new Dictionary<int, bool>
                {
                    {
                        0,
                        false
                    },
                    {
                        1,
                        true
                    },
                    {
                        2,
                        false
                    },
                    {
                        3,
                        true
                    }
                }
            },
            {
                3, new Dictionary<int, bool>
                {
                    {
                        0,
                        false
                    },
                    {
                        1,
                        true
                    },
                    {
                        2,
                        false
                    },
                    {
                        3,
                        true
                    }
                }
            },
            {
                4, new Dictionary<int, bool>
                {
                    {
                        0,
                        false
                    }
                }
            },
            {
                5, new Dictionary<int, bool>
                {
                    {
                        0,
                        true
                    }
                }
            },
            {
                6, new Dictionary<int, bool>
                {
                    {
                        0,
                        false
                    }
                }
            },
            {
                7, new Dictionary<int, bool>
                {
                    {
                        0,
                        true
                    }
                }
            },
            {
                8, new Dictionary<int, bool>
                {
                    {
                        0,
                        false
                    }
                }
            },
            {
                9, new Dictionary<int, bool>
                {
                    {
                        0,
                        true
                    }
                }
            }
        };
        /// <summary>
        /// Boolean parameters that only the SetBoolParam command changes. UpdateBoolParam, used by
        /// DSP code 4, does not look here. GetParam reports these with the input-valid byte set to
        /// false.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, bool>> m_readonlyBoolParameters = new Dictionary<int, Dictionary<int, bool>>
        {
            {
                11, new Dictionary<int, bool>
                {
                    {
                        0,
                        true
                    },
                    {
                        1,
                        false
                    }
                }
            },
            {
                14, new Dictionary<int, bool>
                {
                    {
                        0,
                        true
                    }
                }
            }
        };
        /// <summary>
        /// Current gain values, stored as unsigned Q-format integers from QNumberConversion with 25
        /// as the format argument. Every number and index here must also be in the initials, mins
        /// and maxes tables, because GetParam indexes those tables directly and would throw
        /// KeyNotFoundException on a missing key.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, uint>> m_writableLinearGainParameters = new Dictionary<int, Dictionary<int, uint>>
        {
            {
                10, new Dictionary<int, uint>
                {
                    {
                        0,
                        QNumberConversion.ToQFormatUint(0.0, 25)
                    },
                    {
                        4,
                        QNumberConversion.ToQFormatUint(0.316228, 25)
                    },
                    {
                        6,
                        QNumberConversion.ToQFormatUint(3.162278, 25)
                    }
                }
            }
        };
        /// <summary>
        /// Starting values that go into each gain reply. Nothing in this class writes to this
        /// table, so the reported initial value stays fixed while the current value changes.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, uint>> m_linearGainParameterInitials = new Dictionary<int, Dictionary<int, uint>>
        {
            {
                10, new Dictionary<int, uint>
                {
                    {
                        0,
                        QNumberConversion.ToQFormatUint(0.0, 25)
                    },
                    {
                        4,
                        QNumberConversion.ToQFormatUint(0.316228, 25)
                    },
                    {
                        6,
                        QNumberConversion.ToQFormatUint(3.162278, 25)
                    }
                }
            }
        };
        /// <summary>
        /// Upper bounds that go into gain replies. Updates from DSP code 12 or SetGainParam are not
        /// checked against them.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, uint>> m_linearGainParameterMaxes = new Dictionary<int, Dictionary<int, uint>>
        {
            {
                10, new Dictionary<int, uint>
                {
                    {
                        0,
                        QNumberConversion.ToQFormatUint(3.981072, 25)
                    },
                    {
                        4,
                        QNumberConversion.ToQFormatUint(3.981072, 25)
                    },
                    {
                        6,
                        QNumberConversion.ToQFormatUint(3.981072, 25)
                    }
                }
            }
        };
        /// <summary>
        /// Lower bounds that go into gain replies, not checked on update either.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, uint>> m_linearGainParameterMins = new Dictionary<int, Dictionary<int, uint>>
        {
            {
                10, new Dictionary<int, uint>
                {
                    {
                        0,
                        QNumberConversion.ToQFormatUint(0.0, 25)
                    },
                    {
                        4,
                        QNumberConversion.ToQFormatUint(0.0, 25)
                    },
                    {
                        6,
                        QNumberConversion.ToQFormatUint(0.0, 25)
                    }
                }
            }
        };
        /// <summary>
        /// Current integer parameter values, changed only by SetIntParamCmd. Each number and index
        /// must also be in the three tables below for GetParam to build a reply.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, int>> m_readonlyIntParameters = new Dictionary<int, Dictionary<int, int>>
        {
            {
                12, new Dictionary<int, int>
                {
                    {
                        0,
                        96000
                    }
                }
            }
        };
        /// <summary>
        /// Initial value reported in int replies: 96000 for number 12, index 0.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, int>> m_intParameterInitials = new Dictionary<int, Dictionary<int, int>>
        {
            {
                12, new Dictionary<int, int>
                {
                    {
                        0,
                        96000
                    }
                }
            }
        };
        /// <summary>
        /// Maximum reported in int replies; SetIntParamCmd stores values outside this range as they
        /// are.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, int>> m_intParameterMaxes = new Dictionary<int, Dictionary<int, int>>
        {
            {
                12, new Dictionary<int, int>
                {
                    {
                        0,
                        192000
                    }
                }
            }
        };
        /// <summary>
        /// Minimum reported in int replies, not checked on update.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, int>> m_intParameterMins = new Dictionary<int, Dictionary<int, int>>
        {
            {
                12, new Dictionary<int, int>
                {
                    {
                        0,
                        44100
                    }
                }
            }
        };
        /// <summary>
        /// Current selection values, changed only by SetSelParamCmd. Replies carry the input-valid
        /// byte set to false.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, ushort>> m_readonlySelectionParameters = new Dictionary<int, Dictionary<int, ushort>>
        {
            {
                13, new Dictionary<int, ushort>
                {
                    {
                        0,
                        1
                    }
                }
            }
        };
        /// <summary>
        /// 1-based number of the meter shown at full scale. The pulse callback advances it before
        /// building a frame, so the first frame highlights meter 2, and after meter 29 it wraps
        /// back to 1.
        /// </summary>
        private int m_curMeterToPulse = 1;
        /// <summary>
        /// One-shot timers whose callbacks rearm them. OpenDevice assigns new instances to these
        /// fields and CloseDevice disposes them.
        /// </summary>
        private Timer m_metersPulseTimer;
        private Timer m_metersTxTimer;
        /// <summary>
        /// Flips each time the pulse wraps from NumMeters back to 1. After the first pass, the
        /// highlighted meter therefore shows 29 frames without the top bit and then 29 with it.
        /// </summary>
        private bool m_pulsedMeterOverloadActive;
        /// <summary>
        /// Latest meter frame, shared by the two timer callbacks. The pulse callback replaces the
        /// whole array and the tx callback sends whatever it holds. It stays null until the first
        /// pulse, so nothing is sent in the first second.
        /// </summary>
        private byte[] m_meterData = null;
        /// <summary>
        /// m_topLevel is this class's own command level. m_fakeLevel is the shared parent it is
        /// attached to and later removed from.
        /// </summary>
        private CmdLevel m_topLevel;
        private CmdLevel m_fakeLevel;

        /// <summary>
        /// Passes the identifier and 41234 to the base constructor. The timers start here, and
        /// OpenDevice starts them again on each open.
        /// </summary>
        public Prirora12TestFakeTileConnection(string identifier) :
            base(identifier, 41234)
        {
            // Period Timeout.InfiniteTimeSpan makes the timer fire once. The callback schedules
            // the next run with Change after its work, so runs of one timer never overlap.
            m_metersPulseTimer = new Timer(MetersPulseTimerCallback, this, TimeSpan.FromSeconds(MetersPulseIntervalSeconds), Timeout.InfiniteTimeSpan);
            // Same one-shot pattern for the 20 ms send timer.
            m_metersTxTimer = new Timer(MetersTxTimerCallback, this, TimeSpan.FromMilliseconds(MetersTxIntervalMs), Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Registers five commands under a fresh PRIRORA12 level and keeps references to the level
        /// and its parent, so that RemoveTerminalCommands can detach exactly this level.
        /// </summary>
        private void AddTerminalCommands()
        {
            // The PRIRORA12 level sits under TILES/Fakery. FindOrAddLevel shares those parent levels
            // with other fake tiles, so only this class's own level is removed on close.
            CmdLevel level = Interp.Instance.FindOrAddLevel("TILES", null);
            
            m_fakeLevel = level.FindOrAddLevel("Fakery", "Fake tile commands (which let us fake input from fake tiles)");

            // A new level object is made on every call, so each open registers fresh commands
            // rather than reusing old ones.
            m_topLevel = new CmdLevel("PRIRORA12", "PRIRORA 12 fake tile commands");
            m_fakeLevel.AddCmd(m_topLevel);

            // Each Set command takes a number, an index and a value. Its handler looks the pair up
            // in the matching tables and, when the pair is absent, prints the valid numbers and
            // indices instead of changing anything.
            m_topLevel.AddCmd(new Cmd(
                "SetBoolParam",
                "Set the state of a boolean parameter",
                SetBoolParamCmd,
                new MandatoryArgument("number", "Parameter Number"),
                new MandatoryArgument("index", "Parameter Index"),
                new MandatoryArgument("state", "Parameter State")));

            m_topLevel.AddCmd(new Cmd(
                "SetGainParam",
                "Set the gain of a gain parameter",
                SetGainParamCmd,
                new MandatoryArgument("number", "Parameter Number"),
                new MandatoryArgument("index", "ParamIndex"),
                new MandatoryArgument("gain", "Parameter Gain")));

            m_topLevel.AddCmd(new Cmd(
                "SetIntParam",
                "Set the value of a int parameter",
                SetIntParamCmd,
                new MandatoryArgument("number", "Parameter Number"),
                new MandatoryArgument("index", "ParamIndex"),
                new MandatoryArgument("value", "Parameter Int Value")));

            // The command name is SetSelectionParam, and its handler SetSelParamCmd reads the
            // value as a ushort.
            m_topLevel.AddCmd(new Cmd(
                "SetSelectionParam",
                "Set the value of a selection parameter",
                SetSelParamCmd,
                new MandatoryArgument("number", "Parameter Number"),
                new MandatoryArgument("index", "ParamIndex"),
                new MandatoryArgument("value", "Parameter Int Value")));

            // Takes no arguments; ShowParamsCmd prints current values only.
            m_topLevel.AddCmd(new Cmd(
                "ShowParams",
                "Show the values of all parameters",
                ShowParamsCmd));
        }

        private void RemoveTerminalCommands()
        {
            // Detaches only this class's level. TILES and Fakery stay in place for other fake
            // tiles.
            m_fakeLevel.RemoveCmd(m_topLevel);
        }

        /// <summary>
        /// Commands and timers are set up only on a transition from closed to open, so calling
        /// OpenDevice again while open does not register the PRIRORA12 command level twice.
        /// </summary>
        public override bool OpenDevice()
        {
            if (!IsOpen)
            {
                AddTerminalCommands();

                // Replaces whatever timers the fields hold with fresh ones, so the one-second
                // pulse and the 20 ms send restart from this point.
                m_metersPulseTimer = new Timer(MetersPulseTimerCallback, this, TimeSpan.FromSeconds(MetersPulseIntervalSeconds), Timeout.InfiniteTimeSpan);
                m_metersTxTimer = new Timer(MetersTxTimerCallback, this, TimeSpan.FromMilliseconds(MetersTxIntervalMs), Timeout.InfiniteTimeSpan);
            }

            // The base open runs on every call, whether or not this class did its own setup above.
            return base.OpenDevice();
        }

        public override bool CloseDevice()
        {
            // Setup is undone only when the device is open, so a second close does not try to
            // remove the command level again.
            if (IsOpen)
            {
                // The timers are disposed before the terminal commands are removed. A callback
                // already running may still call Change on a disposed timer; the callbacks
                // ignore the resulting ObjectDisposedException.
                m_metersPulseTimer.Dispose();
                m_metersTxTimer.Dispose();

                RemoveTerminalCommands();
            }
            // The base close runs on every call, whether or not this class's setup was undone.
            return base.CloseDevice();
        }
        
        /// <summary>
        /// Prints current values grouped by type. The two bool tables are merged so that read-only
        /// and writable parameters appear in one list, and gains are converted back to doubles
        /// before printing.
        /// </summary>
        private void ShowParamsCmd()
        {
            System.Console.WriteLine("Boolean parameters:");
            // The Dictionary copy constructor copies only the outer map; the inner per-index
            // dictionaries are shared with the fields. That is enough here because nothing is
            // changed.
            var boolParams = new Dictionary<int, Dictionary<int, bool>>(m_readonlyBoolParameters);
            boolParams.AddRange(m_writableBoolParameters);
            foreach (KeyValuePair<int, Dictionary<int, bool>> boolParam in boolParams)
            {
                System.Console.WriteLine($"  Number:{boolParam.Key} Indices:[{boolParam.Value.AsString()}]");
            }
            System.Console.WriteLine();

            System.Console.WriteLine("Gain parameters:");
            // A separate table of doubles, so gains print as decimal values rather than raw
            // Q-format integers.
            var gainParams = new Dictionary<int, Dictionary<int, double>>();
            foreach (KeyValuePair<int, Dictionary<int, uint>> gainParam in m_writableLinearGainParameters)
            {
                if (!gainParams.ContainsKey(gainParam.Key))
                {
                    gainParams.Add(gainParam.Key, new Dictionary<int, double>());
                }
                foreach (KeyValuePair<int, uint> idxValues in gainParam.Value)
                {
                    // FromQFormatUint with 25 reverses the ToQFormatUint conversion used when the
                    // gains were stored.
                    gainParams[gainParam.Key].Add(idxValues.Key, QNumberConversion.FromQFormatUint(idxValues.Value, 25));
                }
            }

            foreach (KeyValuePair<int, Dictionary<int, double>> gainParam in gainParams)
            {
                System.Console.WriteLine($"  Number:{gainParam.Key} Indices:[{gainParam.Value.AsString()}]");
            }
            System.Console.WriteLine();

            // Only current int values are printed; the initial, minimum and maximum tables are not
            // shown.
            System.Console.WriteLine("Int parameters:");
            foreach (KeyValuePair<int, Dictionary<int, int>> intParam in m_readonlyIntParameters)
            {
                System.Console.WriteLine($"  Number:{intParam.Key} Indices:[{intParam.Value.AsString()}]");
            }
            System.Console.WriteLine();

            System.Console.WriteLine("Selection parameters:");
            foreach (KeyValuePair<int, Dictionary<int, ushort>> selectionParam in m_readonlySelectionParameters)
            {
                System.Console.WriteLine($"  Number:{selectionParam.Key} Indices:[{selectionParam.Value.AsString()}]");
            }
        }

        /// <summary>
        /// The writable table is checked before the read-only one. In both cases the new state is
        /// stored and then pushed to the connection by SendParam without any request from the other
        /// side.
        /// </summary>
        private void SetBoolParamCmd(UserArgumentValues args)
        {
            ushort paramNumber;
            args.GetUshortValueForArgument("number", out paramNumber);

            ushort paramIndex;
            args.GetUshortValueForArgument("index", out paramIndex);

            bool state;
            args.GetBoolValueForArgument("state", out state);

            if (WritableBoolParamExists(paramNumber, paramIndex))
            {
                UpdateBoolParam(paramNumber, paramIndex, state);
                SendParam(paramNumber, paramIndex);
            }
            else if (ReadonlyBoolParamExists(paramNumber, paramIndex))
            {
                // This path lets the terminal change read-only booleans, which DSP code 4 cannot
                // do.
                UpdateReadOnlyBoolParam(paramNumber, paramIndex, state);
                SendParam(paramNumber, paramIndex);
            }
            else
            {
                // Lists every known bool number with its indices, from both tables, to help the
                // user pick a valid pair.
                System.Console.WriteLine($"Boolean parameter with number:{paramNumber} index:{paramIndex} does not exist. Try one of the following:");
                var boolParams = new Dictionary<int, Dictionary<int, bool>>(m_readonlyBoolParameters);
                boolParams.AddRange(m_writableBoolParameters);
                foreach (KeyValuePair<int, Dictionary<int, bool>> boolParam in boolParams)
                {
                    System.Console.WriteLine($"  Number:{boolParam.Key} Indices:[{boolParam.Value.Keys.AsString()}]");
                }
            }
        }

        /// <summary>
        /// The double gain is converted with ToQFormatUint at 25 before it is stored. It is not
        /// clamped to the min and max tables, so any value the conversion yields is accepted.
        /// </summary>
        private void SetGainParamCmd(UserArgumentValues args)
        {
            ushort paramNumber;
            args.GetUshortValueForArgument("number", out paramNumber);

            ushort paramIndex;
            args.GetUshortValueForArgument("index", out paramIndex);

            double gain;
            args.GetDoubleValueForArgument("gain", out gain);

            // Only the writable gain table exists, so there is no read-only fallback as there is
            // for booleans.
            if (WritableGainParamExists(paramNumber, paramIndex))
            {
                UpdateLinearGainParam(paramNumber, paramIndex, QNumberConversion.ToQFormatUint(gain, 25));
                SendParam(paramNumber, paramIndex);
            }
            else
            {
                System.Console.WriteLine($"Gain parameter with number:{paramNumber} index:{paramIndex} does not exist. Try one of the following:");
                foreach (KeyValuePair<int, Dictionary<int, uint>> gainParam in m_writableLinearGainParameters)
                {
                    System.Console.WriteLine($"  Number:{gainParam.Key} Indices:[{gainParam.Value.Keys.AsString()}]");
                }
            }
        }

        /// <summary>
        /// Only the read-only int table is searched, because there is no writable int table.
        /// </summary>
        private void SetIntParamCmd(UserArgumentValues args)
        {
            ushort paramNumber;
            args.GetUshortValueForArgument("number", out paramNumber);

            ushort paramIndex;
            args.GetUshortValueForArgument("index", out paramIndex);

            int value;
            args.GetInt32ValueForArgument("value", out value);

            if (ReadonlyIntParamExists(paramNumber, paramIndex))
            {
                UpdateReadOnlyIntParam(paramNumber, paramIndex, value);
                SendParam(paramNumber, paramIndex);
            }
            else
            {
                System.Console.WriteLine($"Int parameter with number:{paramNumber} index:{paramIndex} does not exist. Try one of the following:");
                foreach (KeyValuePair<int, Dictionary<int, int>> intParam in m_readonlyIntParameters)
                {
                    System.Console.WriteLine($"  Number:{intParam.Key} Indices:[{intParam.Value.Keys.AsString()}]");
                }
            }
        }

        /// <summary>
        /// Same flow as SetIntParamCmd, but the value is read as a ushort and only the read-only
        /// selection table is searched.
        /// </summary>
        private void SetSelParamCmd(UserArgumentValues args)
        {
            ushort paramNumber;
            args.GetUshortValueForArgument("number", out paramNumber);

            ushort paramIndex;
            args.GetUshortValueForArgument("index", out paramIndex);

            ushort value;
            args.GetUshortValueForArgument("value", out value);

            if (ReadonlySelectionParamExists(paramNumber, paramIndex))
            {
                UpdateReadOnlySelectionParam(paramNumber, paramIndex, value);
                SendParam(paramNumber, paramIndex);
            }
            else
            {
                System.Console.WriteLine($"Selection parameter with number:{paramNumber} index:{paramIndex} does not exist. Try one of the following:");
                foreach (KeyValuePair<int, Dictionary<int, ushort>> selParam in m_readonlySelectionParameters)
                {
                    System.Console.WriteLine($"  Number:{selParam.Key} Indices:[{selParam.Value.Keys.AsString()}]");
                }
            }
        }

        /// <summary>
        /// Builds the current reply for the pair through GetParam, the same builder used for DSP
        /// requests, wraps it in a tile frame and queues it for sending.
        /// </summary>
        private void SendParam(ushort number, ushort index)
        {
            // then get the updated param and send that back
            byte[] returnBytes = GetParam(number, index);
            // GetParam returns null for an unknown pair. In that case nothing is queued; GetParam
            // has already logged a warning.
            if (returnBytes != null)
                SendDataViaReturnQueue(WrapDspMessageInTileMessage(returnBytes));
        }

        /// <summary>
        /// Pulse callback. It moves the highlight to the next meter, flips the overload flag on
        /// wrap, builds a new frame and rearms itself. For example, when the meter is 29 it becomes
        /// 1 and the flag flips; when it is 5 it becomes 6.
        /// </summary>
        private void MetersPulseTimerCallback(object state)
        {
            try
            {
                // ClearDebugName in the finally block undoes this even if building the frame
                // throws.
                ThreadManager.AddAndSetDebugName("FakeMetersPulseTimerCallback");

                if (m_curMeterToPulse == NumMeters)
                {
                    m_curMeterToPulse = 1;
                    m_pulsedMeterOverloadActive = !m_pulsedMeterOverloadActive;
                }
                else
                {
                    m_curMeterToPulse++;
                }

                // A new array is built every time rather than editing the one the tx callback may
                // be sending.
                m_meterData = CreateMeterDataWithOneMeterShowingAValue(m_curMeterToPulse, m_pulsedMeterOverloadActive);

                // rearm
                try
                {
                    // Rearming after the work means a slow callback delays the next pulse instead
                    // of running alongside it.
                    m_metersPulseTimer.Change(TimeSpan.FromSeconds(MetersPulseIntervalSeconds), Timeout.InfiniteTimeSpan);
                }
                catch (ObjectDisposedException)
                {
                    // The device was closed while this callback was running.
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Send callback. It queues the latest meter frame, if there is one, and then rearms itself
        /// for another 20 ms.
        /// </summary>
        private void MetersTxTimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("FakeMetersTxTimerCallback");

                // m_meterData is null until the first pulse callback has run.
                if (m_meterData != null)
                {
                    // Each frame is wrapped again on every send, so 66 payload bytes go out as a
                    // 70-byte tile frame.
                    SendDataViaReturnQueue(WrapDspMessageInTileMessage(m_meterData));
                }

                // rearm
                try
                {
                    m_metersTxTimer.Change(TimeSpan.FromMilliseconds(MetersTxIntervalMs), Timeout.InfiniteTimeSpan);
                }
                catch (ObjectDisposedException)
                {
                    // The device was closed while this callback was running.
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Payload layout: message code 9, two version ushorts (1 and 0), the meter count, then one
        /// ushort per meter from meter 1 upward. Every meter value is zero except the one at
        /// meterToPulse. BinaryWriter writes each ushort low byte first.
        /// </summary>
        private byte[] CreateMeterDataWithOneMeterShowingAValue(int meterToPulse, bool overloadActive)
        {
            // With 29 meters this is 2 + 4 + 2 + 58 = 66 bytes, exactly what the writes below
            // fill.
            int nBytes = 2 + 4 + 2 + (NumMeters * 2); // message number/version/numMeters and NumMeters * 2 bytes per meter
            byte[] ret = new byte[nBytes];

            using (var writer = new BinaryWriter(new MemoryStream(ret)))
            {
                // message number
                writer.Write((ushort)9);

                // version bytes
                writer.Write((ushort)1);
                writer.Write((ushort)0);

                // number of meters
                writer.Write((ushort)NumMeters);

                // meter values
                ushort defaultValue = 0;
                // Set to the largest value whose top bit is clear; the overload case then sets the
                // top bit, giving 0xFFFF.
                ushort value = 0x7FFF; //Maximum positive linear value

                if (overloadActive)
                    value |= 0x8000;

                for (int i = 0; i < NumMeters; i++)
                {
                    // i counts from zero and meter numbers from 1, so meterToPulse 1 fills the
                    // first value slot. A meterToPulse outside 1..NumMeters would leave every
                    // value zero.
                    writer.Write((i+1) == meterToPulse ?
                        value :
                        defaultValue);
                }
            }

            return ret;
        }

        /// <summary>
        /// True only when the number exists and also has the index. The terminal handlers use these
        /// Exists checks to choose a table before updating.
        /// </summary>
        private bool ReadonlyBoolParamExists(ushort paramNum, ushort paramIdx)
        {
            if (m_readonlyBoolParameters.TryGetValue(paramNum, out Dictionary<int, bool> indexes))
            {
                if (indexes.ContainsKey(paramIdx))
                {
                    return true;
                }
            }
            return false;
        }

        private bool WritableBoolParamExists(ushort paramNum, ushort paramIdx)
        {
            if (m_writableBoolParameters.TryGetValue(paramNum, out Dictionary<int, bool> indexes))
            {
                if (indexes.ContainsKey(paramIdx))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Changes only the writable bool table. DSP code 4 comes through here, so a message aimed
        /// at a read-only bool only logs a warning, and the reply that follows still reports the
        /// unchanged value. Unknown numbers or indices never throw.
        /// </summary>
        private void UpdateBoolParam(ushort paramNum, ushort paramIdx, bool state)
        {
            if (m_writableBoolParameters.TryGetValue(paramNum, out Dictionary<int, bool> indexes))
            {
                // Checked first because the indexer would otherwise add a new index instead of
                // rejecting it.
                if (indexes.ContainsKey(paramIdx))
                    indexes[paramIdx] = state;
                else
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"DspSimulator: Asked to update writable bool paramNum:{paramNum} with invalid paramIdx:{paramIdx}");
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"DspSimulator: Asked to update bool param paramNum:{paramNum} paramIdx:{paramIdx} but is DOES NOT EXIST.");
            }
        }

        /// <summary>
        /// Read-only counterpart of UpdateBoolParam; only SetBoolParamCmd calls it.
        /// </summary>
        private void UpdateReadOnlyBoolParam(ushort paramNum, ushort paramIdx, bool state)
        {
            if (m_readonlyBoolParameters.TryGetValue(paramNum, out Dictionary<int, bool> indexes))
            {
                if (indexes.ContainsKey(paramIdx))
                    indexes[paramIdx] = state;
                else
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"DspSimulator: Asked to update read-only bool paramNum:{paramNum} with invalid paramIdx:{paramIdx}");
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"DspSimulator: Asked to update read-only param paramNum:{paramNum} paramIdx:{paramIdx} but is DOES NOT EXIST.");
            }
        }

        private bool WritableGainParamExists(ushort paramNum, ushort paramIdx)
        {
            if (m_writableLinearGainParameters.TryGetValue(paramNum, out Dictionary<int, uint> indexes))
            {
                if (indexes.ContainsKey(paramIdx))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stores the raw Q-format value without any range check. The single combined condition
        /// logs the same warning for a missing number or a missing index.
        /// </summary>
        private void UpdateLinearGainParam(ushort paramNum, ushort paramIdx, uint gainQ25)
        {
            if (m_writableLinearGainParameters.TryGetValue(paramNum, out Dictionary<int, uint> indexes) &&
                indexes.ContainsKey(paramIdx))
            {
                indexes[paramIdx] = gainQ25;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"DspSimulator: Asked to update linear gain param paramNum:{paramNum} paramIdx:{paramIdx} but is DOES NOT EXIST.");
            }
        }

        private bool ReadonlyIntParamExists(ushort paramNum, ushort paramIdx)
        {
            if (m_readonlyIntParameters.TryGetValue(paramNum, out Dictionary<int, int> indexes))
            {
                if (indexes.ContainsKey(paramIdx))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Called only from SetIntParamCmd. Without the ContainsKey check, an unknown index would
        /// be added to the table.
        /// </summary>
        private void UpdateReadOnlyIntParam(ushort paramNum, ushort paramIdx, int intValue)
        {
            if (m_readonlyIntParameters.TryGetValue(paramNum, out Dictionary<int, int> indexes))
            {
                if (indexes.ContainsKey(paramIdx))
                    indexes[paramIdx] = intValue;
                else
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"DspSimulator: Asked to update read-only int paramNum:{paramNum} with invalid paramIdx:{paramIdx}");
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"DspSimulator: Asked to update read-only param paramNum:{paramNum} paramIdx:{paramIdx} but is DOES NOT EXIST.");
            }
        }

        private bool ReadonlySelectionParamExists(ushort paramNum, ushort paramIdx)
        {
            if (m_readonlySelectionParameters.TryGetValue(paramNum, out Dictionary<int, ushort> indexes))
            {
                if (indexes.ContainsKey(paramIdx))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Called only from SetSelParamCmd; works the same way as the other read-only updates.
        /// </summary>
        private void UpdateReadOnlySelectionParam(ushort paramNum, ushort paramIdx, ushort selValue)
        {
            if (m_readonlySelectionParameters.TryGetValue(paramNum, out Dictionary<int, ushort> indexes))
            {
                if (indexes.ContainsKey(paramIdx))
                    indexes[paramIdx] = selValue;
                else
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"DspSimulator: Asked to update read-only selection paramNum:{paramNum} with invalid paramIdx:{paramIdx}");
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"DspSimulator: Asked to update read-only selection param paramNum:{paramNum} paramIdx:{paramIdx} but is DOES NOT EXIST.");
            }
        }

        /// <summary>
        /// Builds the reply payload for one parameter, or returns null. Tables are searched in this
        /// order: writable bool, read-only bool, gain, int, selection. Parameter numbers do not
        /// repeat across tables, so at most one table can match a given number.
        /// </summary>
        private byte[] GetParam(ushort paramNum, ushort paramIdx)
        {
            if (m_writableBoolParameters.TryGetValue(paramNum, out Dictionary<int,bool> boolParams))
            {
                if (boolParams.TryGetValue(paramIdx, out bool state))
                {
                    return GetBoolParam(paramNum, paramIdx, state);
                }
                else
                {
                    // A missing index here ends the search at once with null. For the later tables
                    // a missing index is logged and the search falls through to the final warning.
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"DspSimulator: Asked to send writable bool paramNum:{paramNum} with invalid paramIdx:{paramIdx}");
                    return null;
                }
            }
 
            if (m_readonlyBoolParameters.TryGetValue(paramNum, out Dictionary<int, bool> roBoolParams))
            {
                if (roBoolParams.TryGetValue(paramIdx, out bool state))
                {
                    // Passing false for inputValid marks read-only booleans in the reply.
                    return GetBoolParam(paramNum, paramIdx, state, false);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"DspSimulator: Asked to send read-only bool paramNum:{paramNum} with invalid paramIdx:{paramIdx}");
                }
            }

            if (m_writableLinearGainParameters.TryGetValue(paramNum, out Dictionary<int, uint> gainParams))
            {
                if (gainParams.TryGetValue(paramIdx, out uint value))
                {
                    // Direct indexing: the pair must exist in all three tables, or
                    // KeyNotFoundException is thrown.
                    uint initial = m_linearGainParameterInitials[paramNum][paramIdx];
                    uint min = m_linearGainParameterMins[paramNum][paramIdx];
                    uint max = m_linearGainParameterMaxes[paramNum][paramIdx];
                    // Arguments go in the order of GetGainParam's signature (initial, max, min,
                    // value), which is not the order they are written on the wire.
                    return GetGainParam(paramNum, paramIdx, initial, max, min, value);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"DspSimulator: Asked to send writable gain paramNum:{paramNum} with invalid paramIdx:{paramIdx}");
                }
            }

            if (m_readonlyIntParameters.TryGetValue(paramNum, out Dictionary<int, int> intParams))
            {
                if (intParams.TryGetValue(paramIdx, out int value))
                {
                    int initial = m_intParameterInitials[paramNum][paramIdx];
                    int min = m_intParameterMins[paramNum][paramIdx];
                    int max = m_intParameterMaxes[paramNum][paramIdx];
                    // Same argument order as for gains; GetIntParam writes value, initial, min,
                    // max.
                    return GetIntParam(paramNum, paramIdx, initial, max, min, value);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"DspSimulator: Asked to send writable gain paramNum:{paramNum} with invalid paramIdx:{paramIdx}");
                }
            }

            // A selection number whose index is missing skips straight to the generic warning
            // below, without its own message.
            if (m_readonlySelectionParameters.TryGetValue(paramNum, out Dictionary<int, ushort> selectionParams) &&
                selectionParams.TryGetValue(paramIdx, out ushort selValue))
            {
                return GetSelectionParam(paramNum, paramIdx, selValue, false);
            }

            // Reached for an unknown number, and for a missing index in any table except the
            // writable bool table.
            s_trace.TraceEvent(TraceEventType.Warning, 0,
                $"DspSimulator: Asked to send param paramNum:{paramNum} paramIdx:{paramIdx} bit is DOES NOT EXIST.");
            return null;
        }

        /// <summary>
        /// Builds a 10-byte reply: code 11, number, index and selection as ushorts, then the
        /// inputValid byte and a byte that is always true.
        /// </summary>
        private byte[] GetSelectionParam(ushort paramNum, ushort paramIdx, ushort selection, bool inputValid = true)
        {
            byte[] ret = new byte[4 * 2 // 4 ushorts
                            + 2 * 1]; // 2 booleans

            using (var writer = new BinaryWriter(new MemoryStream(ret)))
            {
                writer.Write((ushort)11);
                writer.Write(paramNum);
                writer.Write(paramIdx);
                writer.Write(selection);
                writer.Write(inputValid);
                writer.Write(true);
            }

            return ret;
        }

        /// <summary>
        /// Builds a 24-byte reply: code 13, number and index (6 bytes), then value, initial, min
        /// and max as uint32 (16 bytes), then two bytes that are always true. The wire order
        /// differs from the parameter order.
        /// </summary>
        private byte[] GetGainParam(ushort paramNum, ushort paramIdx, uint initialValue, uint maxValue, uint minValue, uint value)
        {
            byte[] ret = new byte[3 * 2 // 3 ushorts
                            + 4 * 4 // 4 uints
                            + 2 * 1]; // 2 booleans

            using (var writer = new BinaryWriter(new MemoryStream(ret)))
            {
                writer.Write((ushort)13);
                writer.Write(paramNum);
                writer.Write(paramIdx);
                writer.Write(value);
                writer.Write(initialValue);
                writer.Write(minValue);
                writer.Write(maxValue);
                writer.Write(true);
                writer.Write(true);
            }

            return ret;
        }

        /// <summary>
        /// Same 24-byte layout as the gain reply, with code 17 and signed 32-bit values.
        /// </summary>
        private byte[] GetIntParam(ushort paramNum, ushort paramIdx, int initialValue, int maxValue, int minValue, int value)
        {
            byte[] ret = new byte[3 * 2 // 3 ushorts
                            + 4 * 4 // 4 ints
                            + 2 * 1]; // 2 booleans

            using (var writer = new BinaryWriter(new MemoryStream(ret)))
            {
                writer.Write((ushort)17);
                writer.Write(paramNum);
                writer.Write(paramIdx);
                writer.Write(value);
                writer.Write(initialValue);
                writer.Write(minValue);
                writer.Write(maxValue);
                writer.Write(true);
                writer.Write(true);
            }

            return ret;
        }

        /// <summary>
        /// Builds a 9-byte reply: code 5, number and index (6 bytes), then the state, the
        /// inputValid byte and a byte that is always true. BinaryWriter writes each bool as one
        /// byte.
        /// </summary>
        private byte[] GetBoolParam(ushort paramNum, ushort paramIdx, bool state, bool inputValid = true)
        {
            byte[] ret = new byte[3 * 2 // 3 ushorts
                            + 3 * 1]; // 3 booleans

            using (var writer = new BinaryWriter(new MemoryStream(ret)))
            {
                writer.Write((ushort)5);
                writer.Write(paramNum);
                writer.Write(paramIdx);
                writer.Write(state);
                writer.Write(inputValid);
                writer.Write(true);
            }

            return ret;
        }

        /// <summary>
        /// Six bytes: code 2 and then the major and minor version. With the constants above, the
        /// bytes are 02 00 01 00 00 00.
        /// </summary>
        private byte[] GetProtocolVersionInfoMessage()
        {
            byte[] ret = new byte[3 * 2]; //3 ushorts

            using (var writer = new BinaryWriter(new MemoryStream(ret)))
            {
                writer.Write((ushort)2);
                writer.Write((ushort)ProtocolMajorVersion);
                writer.Write((ushort)ProtocolMinorVersion);
            }

            return ret;
        }

        /// <summary>
        /// Six bytes with code 15; with the constants above, the bytes are 0F 00 01 00 00 00.
        /// </summary>
        private byte[] GetDspVersionInfoMessage()
        {
            byte[] ret = new byte[3 * 2]; //3 ushorts

            using (var writer = new BinaryWriter(new MemoryStream(ret)))
            {
                writer.Write((ushort)15);
                writer.Write((ushort)DspMajorVersion);
                writer.Write((ushort)DspMinorVersion);
            }

            return ret;
        }

        /// <summary>
        /// Decodes one DSP payload and returns the reply payload, or null when there is none. Codes
        /// 6, 7, 8 and unknown codes return null. A payload shorter than its case expects makes
        /// BinaryReader throw EndOfStreamException, which this method does not catch.
        /// </summary>
        private byte[] DspSimulator(byte[] dspMessage)
        {
            byte[] ret = null;

            using (var reader = new BinaryReader(new MemoryStream(dspMessage)))
            {
                // The first two bytes, read low byte first, select the case below.
                ushort msgCode = reader.ReadUInt16();

                switch (msgCode)
                {
                    case 1: //REQUEST_PROTOCOL_VERSION
                        s_trace.TraceEvent(TraceEventType.Verbose, 0,
                            $"DspSimulator: Got REQUEST_PROTOCOL_VERSION");
                        ret = GetProtocolVersionInfoMessage();
                        break;
                    
                    // Request layout: code, number, index (6 bytes). The reply type depends on
                    // which table holds the number, and it is null if the pair is unknown.
                    case 3: //PARAM_VALUE_REQUEST
                        {
                            ushort paramNum = reader.ReadUInt16();
                            ushort paramIdx = reader.ReadUInt16();
                            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                $"DspSimulator: Got PARAM_VALUE_REQUEST paramNum:{paramNum} paramIdx:{paramIdx}");
                            ret = GetParam(paramNum, paramIdx);
                        }
                        break;

                    // Request layout: code, number, index, then one state byte (7 bytes).
                    case 4: //PARAM_UPDATE_BOOL
                        {
                            ushort paramNum = reader.ReadUInt16();
                            ushort paramIdx = reader.ReadUInt16();
                            bool state = reader.ReadBoolean();
                            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                $"DspSimulator: Got PARAM_UPDATE_BOOL paramNum:{paramNum} paramIdx:{paramIdx} state:{state}");

                            // Only writable booleans change here. GetParam still answers with the
                            // stored value, so the sender sees whether the update took effect.
                            UpdateBoolParam(paramNum, paramIdx, state);
                            //Send back the updated bool param
                            ret = GetParam(paramNum, paramIdx);
                        }
                        break;

                    // Codes 6, 7 and 8 are read fully and logged, but they change no table and
                    // produce no reply.
                    case 6: //COEFFICIENT_UPDATE_LINEAR_GAIN
                        {
                            ushort coeffNum = reader.ReadUInt16();
                            ushort coeffIdx = reader.ReadUInt16();
                            uint gainQ25 = reader.ReadUInt32();
                            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                $"DspSimulator: Got COEFFICIENT_UPDATE_LINEAR_GAIN coeffNum:{coeffNum} coeffIdx:{coeffIdx} gain:{QNumberConversion.FromQFormatUint(gainQ25, 25)}");
                        }
                        break;

                    case 7: //COEFFICIENT_UPDATE_BOOL
                        {
                            ushort coeffNum = reader.ReadUInt16();
                            ushort coeffIdx = reader.ReadUInt16();
                            bool state = reader.ReadBoolean();
                            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                $"DspSimulator: Got COEFFICIENT_UPDATE_BOOL coeffNum:{coeffNum} coeffIdx:{coeffIdx} state:{state}");
                        }
                        break;
                    case 8: //COEFFICIENT_UPDATE_SELECTION
                        {
                            ushort coeffNum = reader.ReadUInt16();
                            ushort coeffIdx = reader.ReadUInt16();
                            ushort selection = reader.ReadUInt16();
                            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                $"DspSimulator: Got COEFFICIENT_UPDATE_SELECTION coeffNum:{coeffNum} coeffIdx:{coeffIdx} selection:{selection}");
                        }
                        break;
                    
                    // Request layout: code, number, index, then the uint32 gain (10 bytes). The
                    // updated gain comes back as a 24-byte code 13 reply.
                    case 12: //PARAM_UPDATE_LINEAR_GAIN
                        {
                            ushort paramNum = reader.ReadUInt16();
                            ushort paramIdx = reader.ReadUInt16();
                            uint gainQ25 = reader.ReadUInt32();
                            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                $"DspSimulator: Got PARAM_UPDATE_LINEAR_GAIN paramNum:{paramNum} paramIdx:{paramIdx} gain:{QNumberConversion.FromQFormatUint(gainQ25, 25)}");
                            UpdateLinearGainParam(paramNum, paramIdx, gainQ25);
                            //Send back the updated param
                            ret = GetParam(paramNum, paramIdx);
                        }
                        break;

                    case 14: //REQUEST_DSP_VERSION
                        s_trace.TraceEvent(TraceEventType.Verbose, 0,
                            $"DspSimulator: Got REQUEST_DSP_VERSION");
                        ret = GetDspVersionInfoMessage();
                        break;

                    // An unknown code is logged as an error and produces no reply. Bytes after the
                    // code are left unread.
                    default:
                        s_trace.TraceEvent(TraceEventType.Error, 0,
                            $"DspSimulator: Unknown DSP message code: {msgCode}");
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds a tile frame: 0xFF, reply code, payload length, the payload, then a checksum
        /// byte, so the frame is payload length + 4 bytes. The length is stored in one byte, so
        /// payloads must stay under 256 bytes; the largest built here is 66.
        /// </summary>
        private byte[] WrapDspMessageInTileMessage(byte[] dspMessage)
        {
            byte[] ret = new byte[dspMessage.Length + 4];

            ret[0] = 0xFF;
            // The reply code is one above the request code handled in GetReturnMessage.
            ret[1] = (byte)(MessageCodes.USB_SEND_SPCP_DATA + 1);
            ret[2] = (byte)dspMessage.Length;
            Array.Copy(dspMessage, 0, ret, 3, dspMessage.Length);
            int check = 0;
            // The sum covers bytes 1 through length + 2, meaning the reply code, the length byte
            // and the payload. It skips the leading 0xFF and the checksum slot. For a 9-byte bool
            // reply the sum covers ret[1] to ret[11].
            for(int i = 1; i <= dspMessage.Length + 2; i++)
            {
                check += ret[i];
            }

            // The cast keeps only the low 8 bits; for example, a sum of 0x1A3 is stored as 0xA3.
            ret[dspMessage.Length + 3] = (byte)check;

            return ret;
        }

        /// <summary>
        /// Builds the reply to one incoming tile message. Version requests get a fixed answer, DSP
        /// data goes through DspSimulator, and any other code is handled by the base class.
        /// </summary>
        protected override byte[] GetReturnMessage(byte messageCode, byte[] buffer)
        {
            switch(messageCode)
            {
                // The fixed bytes are returned as they are, without passing through
                // WrapDspMessageInTileMessage.
                case MessageCodes.USB_GET_SOFTWARE_VERSION_INT:
                    // need to fake a response
                    return new byte[] {0xFF, 0x4B, 0x04, 0x75, 0x6D, 0x00, 0x00, 0x31};

                case MessageCodes.USB_SEND_SPCP_DATA:
                    // need to do Dsp generation.
                    byte[] dspMessage = new byte[buffer[2]];
                    // Reads the length from buffer[2] and the payload from buffer[3] onward, the
                    // same layout WrapDspMessageInTileMessage produces. Only these bytes are read.
                    Array.Copy(buffer, 3, dspMessage, 0, buffer[2]);
                    byte[] dspReturn = DspSimulator(dspMessage);
                    // When there is no DSP reply, an empty array is returned instead of null.
                    return dspReturn != null ? WrapDspMessageInTileMessage(dspReturn) : new byte[0];

                // Any other message code is handled by the base class.
                default:
                    return base.GetReturnMessage(messageCode, buffer);
            }
        }
    }
}
