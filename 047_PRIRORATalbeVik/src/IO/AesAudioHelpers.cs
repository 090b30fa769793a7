/*
 * Converts between the numbering schemes for AES stereo pairs. A 1-based pair number and a 1-based
 * position within the pair (1 is left, 2 is right) combine into a 1-based mono channel number. A
 * mono number maps back to left or right by its parity. Labels are built for pairs such as "1/2"
 * and "3/4", and for the left and right sides.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;
using System.Linq;

namespace PRIRORA.TalbeVik.IO
{
    public static class AesAudioHelpers
    {
        public enum AesChannel
        {
            None = 0,
            Left,
            Right
        }

        public static IEnumerable<ushort> NumbersInPair
        {
            get { return Enumerable.Range(1, 2).Select(n => (ushort)n); }
        }

        public static ushort GetMonoChannelNumber(ushort ioDomainIndex, ushort componentIndex)
        {
            // Both indexes are 1-based. For example, pair 3 and component 2 give (3 - 1) * 2 + 2 =
            // 6.
            return (ushort)(((ioDomainIndex - 1) * 2) + componentIndex);
        }

        public static string ConvertPairNumberToName(uint pairNumber)
        {
            PriroraAssert.Assert(pairNumber != 0);
            // Pair 2 gives monoStartChannel 2 and the name "3/4".
            uint monoStartChannel = (pairNumber - 1) * 2;
            return string.Format("{0}/{1}", monoStartChannel + 1, monoStartChannel + 2);
        }

        public static string ConvertNumberInPairToName(ushort numberInPair)
        {
            switch (numberInPair)
            {
                case 1:
                    return "L";
                case 2:
                    return "R";
                default:
                    throw new ArgumentOutOfRangeException("numberInPair");
            }
        }

        public static AesChannel GetAesChannelByParity(int channelNumber)
        {
            const int Left = 1; //remainder for the left channel
            const int Right = 0; //remainder for the right channel

            // Odd numbers are left and even numbers are right: 5 % 2 is 1, which gives Left, and 6
            // gives Right. In C# a negative odd number has remainder -1, so it reaches None.
            switch (channelNumber % 2)
            {
                 case Left:
                    return AesChannel.Left;
                case Right:
                    return AesChannel.Right;
                default:
                    return AesChannel.None;
            }
        }

        public static string GetAesChannelLabel(AesChannel aesChannel)
        {
            // The default branch returns an empty string for None and for any value outside the
            // enum.
            PriroraAssert.Assert(aesChannel != AesChannel.None);
            switch (aesChannel)
            {
                case  AesChannel.Left:
                    return "Left";
                case AesChannel.Right:
                    return "Right";
                
                default:
                    return string.Empty;
                   
            }
        }

        public static string GetAesChannelShortLabel(AesChannel aesChannel)
        {
            PriroraAssert.Assert(aesChannel != AesChannel.None);
            switch (aesChannel)
            {
                case AesChannel.Left:
                    return "L";
                case AesChannel.Right:
                    return "R";

                default:
                    return string.Empty;

            }
        }
    }
}
