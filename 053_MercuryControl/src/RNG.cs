/*
 * Produces random integers in an inclusive range from cryptographic random bytes, and builds
 * printable nonces of digits and letters from them.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MercuryControl
{
    internal static class RNG
    {
        static private readonly RNGCryptoServiceProvider _generator		= new RNGCryptoServiceProvider();

        /// <summary>
        /// A random number that is inclusive between a min and max values.
        /// </summary>
        /// <param name="min">Minimum value.</param>
        /// <param name="max">Maximum value, inclusive.</param>
        /// <returns></returns>
        public static int Next(int min, int max)
        {
            // Packs four random bytes big-endian into a uint, then divides by UInt32.MaxValue to
            // get a value in [0, 1]. Subtracting 1e-11 keeps the top value just under 1, and
            // Math.Max keeps the bottom at 0. For example, with min 1 and max 3 the range is 3,
            // and 0.5 gives floor(1.5) + 1 = 2.
            byte[] randomNumber = new byte[4];

            _generator.GetBytes(randomNumber);

            uint asciiValueOfRandomCharacter = 0;

            for (int i = 0; i < randomNumber.Length; i++)
                asciiValueOfRandomCharacter = (asciiValueOfRandomCharacter << 8) | randomNumber[i];

            //Normalize to the range [0, 1)
            var pct = Math.Max(0, ((double)(asciiValueOfRandomCharacter) / UInt32.MaxValue) - 0.00000000001);

            //Rescale to [min, max]
            int range = max - min + 1;

            return (int)Math.Floor(pct * range) + min;
        }

        public static string GenerateRandomNonce_Printable(int length)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < length; i++)
            {
                // Picks a character class first, then a code within it. Each digit therefore comes
                // up more often than each letter: 1/30 against 1/78.
                int RandomPickOfSmallNumber = Next(1, 3);

                int ASCIIofRandomCharacter = 0;

                switch (RandomPickOfSmallNumber)
                {
                    case 1: // 0-9
                        ASCIIofRandomCharacter = Next(48, 57);
                        break;
                    case 2: // a-z
                        ASCIIofRandomCharacter = Next(97, 122);
                        break;
                    case 3: // A-Z
                        ASCIIofRandomCharacter = Next(65, 90);
                        break;
                }

                sb.Append((char)ASCIIofRandomCharacter);
            }

            return sb.ToString();
        }
    }
}
