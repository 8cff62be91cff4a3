/*
 * Provides static helpers that draw cryptographic random bytes from one shared
 * RNGCryptoServiceProvider and shape them into byte arrays, ranged integers, printable strings and
 * decimals. Next(min, max) is the base for both string builders and for RandomDecimal's scale and
 * sign.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace SellaLin.Utilities
{
    internal static class RNG
    {
        #region Public Methods

        private static readonly RNGCryptoServiceProvider _generator = new RNGCryptoServiceProvider();

        public static byte[] Next(int length)
        {
            var randomBytes = new byte[length];

            _generator.GetBytes(randomBytes);

            return randomBytes;
        }

        /// <summary>
        /// Both bounds are inclusive: four bytes form a big-endian uint scaled to 0..1, and
        /// subtracting 1E-11 keeps the maximum uint from reaching range. For Next(1, 3),
        /// UInt32.MaxValue gives 0.99999999999 * 3 = 2.99..., floored to 2, plus 1, which is 3; a
        /// uint of 0 is clamped at 0 and gives 1.
        /// </summary>
        public static int Next(int min, int max)
        {
            // Generate four random bytes
            var randomBytes = new byte[4];
            _generator.GetBytes(randomBytes);

            // Convert that into an uint
            uint randomUint = 0U;
            for (int i = 0; i < randomBytes.Length; i++)
            {
                randomUint <<= 8;
                randomUint |= randomBytes[i];
            }
            double randomDouble = Math.Max(0, (randomUint / ((double)UInt32.MaxValue)) - 1E-11);

            // Return a random integer
            int range = max - min + 1;
            return (int)(Math.Floor(randomDouble * range) + min);
        }

        /// <summary>
        /// Create a random alpha-numeric string of the given length.
        /// </summary>
        public static string GenerateRandomNonce_Printable(int length)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                // Picks digits, lower case or upper case with equal chance first, so each single
                // digit is more likely than each single letter. A length of 0 gives an empty
                // string.
                int choice = Next(1, 3);
                int rand = 0;
                switch (choice)
                {
                    case 1: rand = Next(48, 57); break;   // 0 - 9
                    case 2: rand = Next(97, 122); break;  // a - z
                    case 3: rand = Next(65, 90); break;   // A - Z
                }
                sb.Append((char)rand);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Create a random numeric string of the given length.
        /// </summary>
        public static string GenerateRandomKey_NumbersOnly_Printable(int length)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                int rand = Next(48, 57);

                sb.Append((char)rand);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Shifts the four bytes in big-endian order, so the result covers the full int range,
        /// negatives included.
        /// </summary>
        public static int RandomInt()
        {
            byte[] randomBytes = new byte[4];
            _generator.GetBytes(randomBytes);

            int randomInt = 0;
            for (int i = 0; i < randomBytes.Length; i++)
            {
                randomInt <<= 8;
                randomInt |= randomBytes[i];
            }

            return randomInt;
        }

        public static decimal RandomDecimal()
        {
            // The 12 bytes fill the decimal's 96-bit integer part. The scale from 0 to 28 is the
            // range a decimal allows, and the sign is an even coin flip.
            byte[] randomBytes = new byte[12];
            _generator.GetBytes(randomBytes);

            // Zero to twenty-eight
            byte scale = (byte)Next(0, 28);
            // True or false
            bool sign = Next(0, 1) == 1;

            int bits1 = BitConverter.ToInt32(randomBytes, 0);
            int bits2 = BitConverter.ToInt32(randomBytes, 4);
            int bits3 = BitConverter.ToInt32(randomBytes, 8);

            return new decimal(bits1, bits2, bits3, sign, scale);
        }

        public static decimal RandomDecimal_Whole()
        {
            // Math.Truncate drops the fraction toward zero, so -12.7 becomes -12.
            return Math.Truncate(RandomDecimal());
        }

        #endregion
    }
}
