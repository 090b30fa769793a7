/*
 * Reads the level, peak and overload values of every slot of the selected meter types from a
 * MeterValuesCache and sends them as protobuf-serialized MeterValuesBatchData payloads through an
 * IUdpBatchSender. SendMeterDataViaUdp splits each type's slots into ranges of at most 400.
 * GetBatchedMeterData fills one batch for an inclusive slot range, and SendToUdp serializes and
 * sends it. Only one leg is read, which the constructor asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProtoBuf;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// Concrete class that sends MeterValueCache -- designed for MeterSpoofing.
    /// </summary>
    public class MeterValueCacheDataSource : IUdpMeterDataSource
    {
        /// <summary>
        /// Cap on slots per batch. A profile with more slots than this is sent as several
        /// consecutive slot ranges.
        /// </summary>
        private const int MaxMeterSlotsPerSingleBatchData = 400;

        private readonly MeterValuesCache m_meterValuesCache;
        /// <summary>
        /// A HashSet drops duplicates from the constructor array, so a repeated type is sent only
        /// once. An empty array sends nothing.
        /// </summary>
        private readonly HashSet<int> m_meterTypesToSend;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="meterValuesCache"></param>
        /// <param name="meterTypesToSend">if null then we send all meter types</param>
        public MeterValueCacheDataSource(MeterValuesCache meterValuesCache, int[] meterTypesToSend = null)
        {
            // we currently only pull and send the first leg (aka bank), legacy code had support for more legs
            PriroraAssert.Assert(meterValuesCache.MeteringProfile.MaxLegs == 1);

            m_meterValuesCache = meterValuesCache;

            var maxMeterType = m_meterValuesCache.MeteringProfile.MaxTypes;
            // With null, every type from 0 to MaxTypes - 1 is sent. For example, MaxTypes 3 gives
            // {0, 1, 2}.
            m_meterTypesToSend = meterTypesToSend != null
                ? new HashSet<int>(meterTypesToSend)
                : new HashSet<int>(Enumerable.Range(0, maxMeterType));
        }

        /// <summary>
        /// IUdpMeterDataSource.SendMeterDataViaUdp
        /// </summary>
        /// <param name="udpSender"></param>
        public void SendMeterDataViaUdp(IUdpBatchSender udpSender)
        {
            // again, legacy code support for more than one leg, only use one leg
            foreach (var meterType in m_meterTypesToSend)
            {
                // Example with MaxSlots 1000: ranges 0..399, 400..799 and 800..999 are sent, and
                // the loop ends when the offset reaches 1200.
                if (m_meterValuesCache.MeteringProfile.MaxSlots > MaxMeterSlotsPerSingleBatchData)
                {
                    int currentChunkOffset = 0;
                    // The end slot is inclusive, so the first range ends at 399.
                    int currentEndSlot = MaxMeterSlotsPerSingleBatchData - 1;
                    do
                    {
                        MeterValuesBatchData batchedMeterData =
                            GetBatchedMeterData(meterType, currentChunkOffset, currentEndSlot);
                        SendToUdp(batchedMeterData, udpSender);

                        currentChunkOffset += MaxMeterSlotsPerSingleBatchData;
                        // Clamps the next end to the last slot so the final range never runs past
                        // MaxSlots - 1.
                        if (currentEndSlot + MaxMeterSlotsPerSingleBatchData >= m_meterValuesCache.MeteringProfile.MaxSlots)
                        {
                            currentEndSlot = m_meterValuesCache.MeteringProfile.MaxSlots - 1;
                        }
                        else
                        {
                            currentEndSlot += MaxMeterSlotsPerSingleBatchData;
                        }
                        
                    } while (currentChunkOffset < m_meterValuesCache.MeteringProfile.MaxSlots);
                }
                else
                {
                    // With 400 or fewer slots, one batch covers them all. With MaxSlots 0 the
                    // range is 0..-1, so a batch with zero-length arrays is still sent.
                    MeterValuesBatchData batchedMeterData =
                        GetBatchedMeterData(meterType, 0, m_meterValuesCache.MeteringProfile.MaxSlots - 1);
                    SendToUdp(batchedMeterData, udpSender);
                }
            }
        }

        /// <summary>
        /// Return data for a single batch.
        /// </summary>
        /// <param name="meterType"></param>
        /// <param name="startSlot">first entry number inclusive</param>
        /// <param name="endSlot">last meter entry number inclusive</param>
        private MeterValuesBatchData GetBatchedMeterData(int meterType, int startSlot, int endSlot)
        {
            // getting all the data in a single chunk -- may need to chunk again if we exceed UDP packet limits:
            int numberOfSlots = endSlot - startSlot + 1;
            // Legs × slots. Because the constructor asserts one leg, this equals the slot count.
            int dataArrayLength = m_meterValuesCache.MeteringProfile.MaxLegs * numberOfSlots;
            MeterValuesBatchData bd = new MeterValuesBatchData
            {
                MeterGroup = UsbAudioDeviceMeterUtils.GuiMeterGroupFromMeterDomainAndMeterType(m_meterValuesCache.Domain, (short)meterType),
                MeterDataType = meterType,
                MaxValueCount = m_meterValuesCache.MeteringProfile.MaxLegs,
                ChunkSize = dataArrayLength,
                ChunkOffset = startSlot,
                CurrentMeterValues = new float[dataArrayLength],
                PeakValues = new float[dataArrayLength],
                OverloadValues = new bool[dataArrayLength],
                OverloadInfHoldValues = new bool[dataArrayLength],
                HasPeaks = true,
                HasOverloads = true,
                SlotNumbers = new int[numberOfSlots]
            };

            // Found values are packed to the front. A slot whose cache lookup returns null is
            // skipped, so the unused tail keeps default 0/false values while ChunkSize still
            // counts the full range. SlotNumbers maps each packed value back to its slot.
            int actualNumValues = 0;
            for (int slot = startSlot; slot <= endSlot; ++slot)
            {
                // The fourth argument is fixed at 0, the single leg read here.
                var meterEntry = new MeterEntry(m_meterValuesCache.Domain, (short)meterType, slot, 0);
                var meterValue = m_meterValuesCache.GetRawPeakOverloadValue(meterEntry);
                if (meterValue != null)
                {
                    // Level and peak are cast to float for the message. OverloadInfHoldValues is
                    // never set, so it stays all false.
                    bd.CurrentMeterValues[actualNumValues] = (float)meterValue.Value.Level;
                    bd.PeakValues[actualNumValues] = (float)meterValue.Value.Peak;
                    bd.OverloadValues[actualNumValues] = meterValue.Value.IsOverload;
                    bd.SlotNumbers[actualNumValues] = slot;
                    ++actualNumValues;
                }
            }

            return bd;
        }

        /// <summary>
        /// Send to UDP.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="sender"></param>
        private void SendToUdp(MeterValuesBatchData data, IUdpBatchSender sender)
        {
            byte[] payload;
            // ToArray copies the written bytes out before the stream is disposed. Each batch
            // becomes one payload for the sender.
            using (MemoryStream ms = new MemoryStream())
            {
                Serializer.Serialize(ms, data);
                payload = ms.ToArray();
            }

            sender.SendDataBatch(payload);
        }
    }
}
