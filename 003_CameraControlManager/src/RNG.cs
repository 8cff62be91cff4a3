using System;
using System.Text;
using System.Security.Cryptography;  

namespace CameraControlManager
{
    // Defines a set of static methods that are used to generate random numbers and random printable string
    static class RNG
    {
		private static readonly RNGCryptoServiceProvider _generator = new RNGCryptoServiceProvider();

		// returns random integer in the range of "min" and "max" inclusive.
		public static int Next(int min, int max)
		{
			//Next number generator:
			// 1) Get random 32 bit unassigned integer
			// 2) Divide it by the max of unassigned 32 bit integer (4,294,967,295) to get a number between 0 and 1.  If average it should be 0.5
			// 3) Multiply the number by the range in which the numbers need to fall ( 20 - 10 = 10)
			// 4) Add starting number (10) to set "bottom" of maximum range

			// 'RNGCryptoServiceProvider' is used over Random due to the Cryptographic level of randomness it provides compared to 'Random' which is time based.
			byte[] bytes = new byte[4];
			_generator.GetBytes(bytes);

			// Packs the four bytes big-endian into one unsigned value from 0 to 4294967295.
			uint random = 0;
			for (int i = 0; i < bytes.Length; i++)
			{
				random = (random << 8) | bytes[i];
			}

			// Subtracting a tiny amount keeps the multiplier below 1 when random is the maximum,
			// so Floor never yields range itself; Math.Max stops it going negative when random is
			// 0.
			double multiplier = Math.Max(0, (random / 4294967295.0) - 0.00000000001);
			
			// max + 1 since casting can lead rounding down (0 - 9 rather then 0 - 10)
			int range = max - min +1;
			
			// Example: min 10, max 20 gives range 11; a multiplier of 0.5 gives Floor(5.5) = 5, so
			// the result is 15.
			double randomValueInRange = Math.Floor(multiplier * range);
			return (int)(randomValueInRange + min);
		}
		// gets a "length" number of random ascii characters made of digits, lowercase and uppercase letters.
		public static string GenerateRandomNonce_Printable(int length)
        {
			StringBuilder result = new StringBuilder();

            // A length of zero or less returns an empty string.
            for (int i = 0; i < length; i++)
            {
				// Numbers 0 - 9 == 48 - 57 in ascii
				// Uppercase A - Z == 65 - 90 in ascii
				// lowercase a - z == 97 - 122 in ascii
				// Get a random number between 1 and 3 denoting the type of character to use.
				int type = Next(1, 3);

				int intChar = 0;

				// Each character type is picked with equal chance first, so a single digit is more
				// likely than a single letter.
				switch (type)
				{
					case 1:
						intChar = Next(48, 57);		// any number
						break;
					case 2:
						intChar = Next(97, 122);	// any lower case letter
						break;
					case 3:
						intChar = Next(65, 90);		// any upper case letter
						break;
				}
				result.Append((char)intChar);
			}
			return result.ToString();
		}
	}
}
