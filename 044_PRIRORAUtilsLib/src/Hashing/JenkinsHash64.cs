/*
 * Hashes a name, together with two characters of another string and two integers, into a 64-bit
 * value by mixing three 32-bit words in the Jenkins style. Calculate seeds a, b and c and folds in
 * the extra inputs with one Mix. It then folds the name in 12-byte blocks and a final remainder,
 * running Mix after each. The result puts c in the low half and b in the high half.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.UtilsLib.Hashing
{
    [SuppressMessage("Microsoft.Design", "CA1724", MessageId = "Hash")]
    public static class JenkinsHash64
    {
        public static ulong Calculate(string name, string regularity, int regular, int index)
        {
            uint a, b;
            a = b = 0x9e3779b9;
            var c = 0xdeadbeef;

            var k = 0;

            // Packs two UTF-16 chars into one uint with the first char in the low 16 bits, so
            // regularity must hold at least two characters.
            a += regularity[k++] | ((uint)(regularity[k]) << 16);
            c += (uint)regular;
            b += (uint)index;    // not in the original algorithm
            Mix(ref a, ref b, ref c);

            // Counts bytes at two per char, so a 7-char name gives 14: the loop takes 6 chars,
            // leaving keyLen 2 for case 2.
            var len = name.Length * 2;
            var keyLen = len;

            k = 0;
            while (keyLen >= 12)
            {
                a += name[k++] | ((uint)name[k++] << 16);
                b += name[k++] | ((uint)name[k++] << 16);
                c += name[k++] | ((uint)name[k++] << 16);
                Mix(ref a, ref b, ref c);

                keyLen -= 12;
            }

            c += (uint)len;

            // keyLen is always even and below 12 here, so the default branch is never reached;
            // each case adds the leftover chars and jumps to case 0 for the final Mix.
            switch (keyLen)
            {
                default:
                    throw new InvalidOperationException("Unhandled remainder.");
                case 10:
                    a += name[k++] | ((uint)name[k++] << 16);
                    b += name[k++] | ((uint)name[k++] << 16);
                    c += ((uint)name[k] << 8);
                    goto case 0; // FALL THROUGH
                case 8:
                    a += name[k++] | ((uint)name[k++] << 16);
                    b += name[k++] | ((uint)name[k] << 16);
                    goto case 0; // FALL THROUGH
                case 6:
                    a += name[k++] | ((uint)name[k++] << 16);
                    b += name[k];
                    goto case 0; // FALL THROUGH
                case 4:
                    a += name[k++] | ((uint)name[k] << 16);
                    goto case 0; // FALL THROUGH
                case 2:
                    a += name[k];
                    goto case 0; // FALL THROUGH
                case 0:
                    Mix(ref a, ref b, ref c);
                    break;
            }
            // We don't have perlXS so always use the full 8 byte value.
            return c | ((ulong)b << 32);
        }

        private static void Mix(ref uint a, ref uint b, ref uint c)
        {
            a = a - b;
            a = a - c;
            a = a ^ (c >> 13);
            b = b - c;
            b = b - a;
            b = b ^ (a << 8);
            c = c - a;
            c = c - b;
            c = c ^ (b >> 13);
            a = a - b;
            a = a - c;
            a = a ^ (c >> 12);
            b = b - c;
            b = b - a;
            b = b ^ (a << 16);
            c = c - a;
            c = c - b;
            c = c ^ (b >> 5);
            a = a - b;
            a = a - c;
            a = a ^ (c >> 3);
            b = b - c;
            b = b - a;
            b = b ^ (a << 10);
            c = c - a;
            c = c - b;
            c = c ^ (b >> 15);
        }
    }

}
