/*
 * Computes a SHA-256 digest of a byte array in two stages. Padding copies the input into zeroed
 * 64-byte blocks, appends a 0x80 delimiter and writes the bit length at the end of the last block.
 * ComputeHash then runs the compression rounds over each block in turn and writes the eight 32-bit
 * state words out as 32 bytes. The round and schedule helpers are bitwise functions on 32-bit
 * words, and an instance keeps no state between calls beyond its constant tables.
 */
namespace Communicator.Util
{
    public class Sha
    {
        public const int HASH_SIZE = 32;  // in byte count
        private const int MESSAGE_BLOCK_SIZE = 64;
        private const int MESSAGE_UNIT_SIZE = 16;
        private const int HASH_LENGTH = 8;
        private const int CHAR_BIT = 8;
        private const byte DELIMITER = 0x80;

        /// <summary>
        /// HASH_SIZE is 32, the bit width of a uint, so the pair of shifts rotates x right by n
        /// bits.
        /// </summary>
        private uint ROTR(uint x, int n)
        {
            return (((x) >> (n)) | ((x) << (HASH_SIZE - (n))));
        }

        private uint SHR(uint x, int n)
        {
            return((x) >> (n));
        }

        private uint CH(uint x, uint y, uint z)
        {
            return (((x) & (y)) ^ ((~(x)) & (z)));
        }

        private uint MAJ(uint x, uint y, uint z)
        {
            return (((x) & (y)) ^ ((x) & (z)) ^ ((y) & (z)));
        }

        private uint BSIGMA0(uint x)
        {
            return (ROTR((x), 2) ^ ROTR((x), 13) ^ ROTR((x), 22));
        }

        private uint BSIGMA1(uint x)
        {
            return (ROTR((x), 6) ^ ROTR((x), 11) ^ ROTR((x), 25));
        }

        private uint SSIGMA0(uint x)
        {
            return (ROTR((x), 7) ^ ROTR((x), 18) ^ SHR((x), 3));
        }

        private uint SSIGMA1(uint x)
        {
            return (ROTR((x), 17) ^ ROTR((x), 19) ^ SHR((x), 10));
        }

        readonly uint[] K =
        {
                0x428a2f98u, 0x71374491u, 0xb5c0fbcfu, 0xe9b5dba5u, 0x3956c25bu,
                0x59f111f1u, 0x923f82a4u, 0xab1c5ed5u, 0xd807aa98u, 0x12835b01u,
                0x243185beu, 0x550c7dc3u, 0x72be5d74u, 0x80deb1feu, 0x9bdc06a7u,
                0xc19bf174u, 0xe49b69c1u, 0xefbe4786u, 0x0fc19dc6u, 0x240ca1ccu,
                0x2de92c6fu, 0x4a7484aau, 0x5cb0a9dcu, 0x76f988dau, 0x983e5152u,
                0xa831c66du, 0xb00327c8u, 0xbf597fc7u, 0xc6e00bf3u, 0xd5a79147u,
                0x06ca6351u, 0x14292967u, 0x27b70a85u, 0x2e1b2138u, 0x4d2c6dfcu,
                0x53380d13u, 0x650a7354u, 0x766a0abbu, 0x81c2c92eu, 0x92722c85u,
                0xa2bfe8a1u, 0xa81a664bu, 0xc24b8b70u, 0xc76c51a3u, 0xd192e819u,
                0xd6990624u, 0xf40e3585u, 0x106aa070u, 0x19a4c116u, 0x1e376c08u,
                0x2748774cu, 0x34b0bcb5u, 0x391c0cb3u, 0x4ed8aa4au, 0x5b9cca4fu,
                0x682e6ff3u, 0x748f82eeu, 0x78a5636fu, 0x84c87814u, 0x8cc70208u,
                0x90befffau, 0xa4506cebu, 0xbef9a3f7u, 0xc67178f2u
        };

        readonly uint[] INITIAL_HASH =
        {
                0x6a09e667u, 0xbb67ae85u, 0x3c6ef372u, 0xa54ff53au,
                0x510e527fu, 0x9b05688cu, 0x1f83d9abu, 0x5be0cd19u
        };

        /// <summary>
        /// One 64-byte message block; new arrays are already zero-filled, so padding bytes that are
        /// never written stay 0.
        /// </summary>
        private class Block
        {
            public byte[] ucByte = new byte[MESSAGE_BLOCK_SIZE];
            public Block()
            {
                for (int i = 0; i < MESSAGE_BLOCK_SIZE; i++)
                {
                    ucByte[i] = 0;
                }
            }
        }

        public byte[] GetSHA256(byte[] seeds)
        {
            // Leaves room for the data, one delimiter byte and an 8-byte length, rounded up: 55
            // bytes need (55 + 72) / 64 = 1 block, 56 bytes need 128 / 64 = 2, and an empty array
            // still gets 1.
            int blockCount = (seeds.Length + 1 + MESSAGE_BLOCK_SIZE - 1 + 8) / MESSAGE_BLOCK_SIZE;
            Block[] blocks = new Block[blockCount];
            byte[] result;
            for (int i = 0; i < blockCount; i++)
            {
                blocks[i] = new Block();
            }
            result = new byte[HASH_SIZE];

            Padding(seeds, blocks);
            ComputeHash(blocks, result);
            return result;
        }

        private void Padding(byte[] seeds, Block[] blocks)
        {
            int seedsCount = 0;
            bool isEnd = false;
            int lastBlockIndex;
            uint bitLength;

            for (int blockCount = 0; blockCount < blocks.Length; blockCount++)
            {
                for (int unitCount = 0; unitCount < MESSAGE_BLOCK_SIZE; unitCount++)
                {
                    // The delimiter goes right after the last data byte; when the data exactly
                    // fills a block, the inner loop ends without it and the next block receives it
                    // at index 0.
                    if (seedsCount >= seeds.Length)
                    {
                        blocks[blockCount].ucByte[unitCount] = DELIMITER;
                        isEnd = true;
                        break;
                    }
                    blocks[blockCount].ucByte[unitCount] = seeds[seedsCount];
                    seedsCount++;
                }
                if (isEnd)
                {
                    break;
                }
            }

            lastBlockIndex = blocks.Length - 1;
            // The length is a 32-bit count of bits written into the last four bytes, with b0 in
            // the last byte and b3 in the first; the four bytes before it stay zero from Block.
            bitLength = (uint)(seeds.Length* CHAR_BIT);
            blocks[lastBlockIndex].ucByte[MESSAGE_BLOCK_SIZE - 1] = bitLength.b0();
            blocks[lastBlockIndex].ucByte[MESSAGE_BLOCK_SIZE - 2] = bitLength.b1();
            blocks[lastBlockIndex].ucByte[MESSAGE_BLOCK_SIZE - 3] = bitLength.b2();
            blocks[lastBlockIndex].ucByte[MESSAGE_BLOCK_SIZE - 4] = bitLength.b3();
        }

        /// <summary>
        /// Uint additions wrap modulo 2^32 in the default unchecked context, and the rounds rely on
        /// that.
        /// </summary>
        private void ComputeHash(Block[] blocks, byte[] ans)
        {
            uint a, b, c, d, e, f, g, h, t1, t2;
            uint[] message = new uint[MESSAGE_BLOCK_SIZE];
            uint[] hash = new uint[HASH_LENGTH];
            int blockCounter, i, j, k;
            byte[] ucByte;

            for (i = 0; i < HASH_LENGTH; i++)
            {
                hash[i] = INITIAL_HASH[i];
            }

            for (i = 0; i < MESSAGE_BLOCK_SIZE; i++)
            {
                message[i] = 0;
            }

            for (blockCounter = 0; blockCounter < blocks.Length; blockCounter++)
            {
                ucByte = blocks[blockCounter].ucByte;
                // The first 16 schedule words are read big-endian, four bytes each; the remaining
                // 48 are derived from earlier words, so the order of this loop matters.
                for (i = 0; i < MESSAGE_BLOCK_SIZE; i++)
                {
                    if (i < MESSAGE_UNIT_SIZE)
                    {
                        j = i * 4;
                        message[i] = ((uint)ucByte[j] << 24) | ((uint)ucByte[j + 1] << 16) | ((uint)ucByte[j + 2] << 8) | (ucByte[j + 3]);
                    }
                    else
                    {
                        message[i] = (SSIGMA1(message[i - 2])) + message[i - 7] + SSIGMA0(message[i - 15]) + message[i - 16];
                    }
                }

                a = hash[0];
                b = hash[1];
                c = hash[2];
                d = hash[3];
                e = hash[4];
                f = hash[5];
                g = hash[6];
                h = hash[7];

                // Each round shifts the working variables down by one and feeds in the round
                // constant and schedule word for that index.
                for (k = 0; k < MESSAGE_BLOCK_SIZE; k++)
                {
                    t1 = h + BSIGMA1(e) + CH(e, f, g) + K[k] + message[k];
                    t2 = BSIGMA0(a) + MAJ(a, b, c);
                    h = g;
                    g = f;
                    f = e;
                    e = d + t1;
                    d = c;
                    c = b;
                    b = a;
                    a = t1 + t2;
                }

                // Adding the working variables back into the state carries each block's result
                // into the next block.
                hash[0] = a + hash[0];
                hash[1] = b + hash[1];
                hash[2] = c + hash[2];
                hash[3] = d + hash[3];
                hash[4] = e + hash[4];
                hash[5] = f + hash[5];
                hash[6] = g + hash[6];
                hash[7] = h + hash[7];
            }
            // Each of the eight state words fills four consecutive output bytes, b3 at the first
            // and b0 at the last, giving HASH_SIZE bytes.
            for (i = 0; i < HASH_LENGTH; i++)
            {
                ans[i * 4 + 3] = hash[i].b0();
                ans[i * 4 + 2] = hash[i].b1();
                ans[i * 4 + 1] = hash[i].b2();
                ans[i * 4] = hash[i].b3();
            }
        }
    }

}
