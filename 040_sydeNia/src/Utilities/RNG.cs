/*
 * Wraps one shared cryptographic random generator to produce inclusive-range integers,
 * alphanumeric nonces, raw ints and random decimals, with the range helper Next feeding both the
 * nonce builder and the decimal builder.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace sydeNia.Utilities
{
    internal static class RNG
    {
        private static readonly RNGCryptoServiceProvider _generator = new RNGCryptoServiceProvider();

        /*******************************************************/
        public static int Next(int min, int max)
        {
            var data = new byte[sizeof(UInt32)];
            _generator.GetBytes(data);
            var value = 0u;
            // The four bytes are packed big-endian into one uint, e.g. bytes 00 00 01 02 give 258.
            for (var x = 0; x < data.Length; ++x) value = (value << 8 | data[x]);

            // value / uint.MaxValue lies in [0, 1]; subtracting a tiny amount keeps the top case
            // below 1, and Math.Max stops 0 from going negative.
            var generator = Math.Max(0.0d, value / (Double)UInt32.MaxValue - 0.00000000001);
            var delta = max - min + 1;
            // Flooring maps onto [min, max] inclusive, e.g. Next(1, 3) with generator 0.5 gives
            // floor(1.5) + 1 = 2, and with generator just under 1 gives 3.
            return (int)(Math.Floor(generator * delta) + min);
        }
        /*******************************************************/
        public static string GenerateRandomNonce_Printable(int length)
        {
            //generate a random sequence of ASCII printable chars
            var randomStringBuilder = new StringBuilder();
            for (var i = 0; i < length; ++i)
            {
                // The kind is drawn first and the character second, so each digit has chance 1/30
                // per position and each letter 1/78; a length of 0 or less yields an empty string.
                var kind = Next(1, 3);
                var data = 0;
                switch (kind)
                {
                    case 1: //numeral 0-9
                        data = Next((int)'0', (int)'9');
                        break;
                    case 2: //[a-z]
                        data = Next((int)'a', (int)'z');
                        break;
                    case 3: //[A-Z]
                        data = Next((int)'A', (int)'Z');
                        break;
                }

                randomStringBuilder.Append((char)data);
            }

            return randomStringBuilder.ToString();
        }
        /*******************************************************/
        public static int RandomInt()
        {
            var data = new byte[sizeof(System.Int32)];
            _generator.GetBytes(data);
            var value = 0;
            // Shifting into a signed int lets the top bit set the sign, so negative results occur
            // too.
            for (var x = 0; x < data.Length; ++x) value = (value << 8 | data[x]);
            return value;
        }
        /*******************************************************/
        public static decimal RandomDecimal()
        {
            var data = new byte[sizeof(int) * 3];
            _generator.GetBytes(data);

            // Scale 0 to 28 stays within what the decimal constructor accepts.
            var scale = (byte)Next(0, 28);
            var sign = Next(0, 1) == 1;

            return new decimal(BitConverter.ToInt32(data, 0), BitConverter.ToInt32(data, 4),
                BitConverter.ToInt32(data, 8), sign, scale);
        }
        /*******************************************************/
        public static decimal RandomDecimal_Whole()
        {
            // Truncate drops the fraction toward zero, e.g. -12.7 becomes -12.
            return Math.Truncate(RandomDecimal());
        }
    }
}
