/*
 * Thin wrapper over the K4os LZ4Codec that always uses the fast compression level. The static
 * constructor forces 32-bit mode before any encode or decode runs. The allocating Encode sizes its
 * buffer for the worst case and trims it to the compressed length. Decode needs the exact
 * uncompressed length from the caller and rejects any other result.
 */
using System;
using K4os.Compression.LZ4;

namespace qualelia.Utility
{
    public static class LZ4
    {
        static LZ4()
        {
            // Set in the static constructor so that it is in effect before the first Encode or
            // Decode call.
            LZ4Codec.Enforce32 = true;
        }

        public static byte[] Encode(byte[] src, int srcOffset, int srcLength)
        {
            var target = new byte[LZ4Codec.MaximumOutputSize(srcLength)];
            int cmpLength = LZ4Codec.Encode(src, srcOffset, srcLength, target, 0, target.Length, LZ4Level.L00_FAST);
            // When the output fills the whole worst-case buffer, it is returned as is, with no
            // trimming copy.
            if (cmpLength == target.Length) 
                return target;

            var result = new byte[cmpLength];
            Buffer.BlockCopy(target, 0, result, 0, cmpLength);
            return result;
        }

        public static int MaximumOutputLength(int length)
        {
            return LZ4Codec.MaximumOutputSize(length);
        }

        public static int Encode(byte[] src, int srcOffset, int srcLength, byte[] target, int targetOffset, int targetLength)
        {
            return LZ4Codec.Encode(src, srcOffset, srcLength, target, targetOffset, targetLength, LZ4Level.L00_FAST);
        }

        public static byte[] Decode(byte[] compressed, int offset, int length, int uncompressedLength)
        {
            var target = new byte[uncompressedLength];
            int rlength = LZ4Codec.Decode(compressed, offset, length, target, 0, target.Length);
            // Any decoded count other than the expected length, including a short or failed
            // decode, throws.
            if (rlength != uncompressedLength)
                throw new Exception("Decompression failed");
            return target;
        }
    }
}
