/*
 * Step arithmetic for tick ranges; quotients are truncated toward zero.
 */
namespace CapSure2.Ruler.Model
{
    public class HelpFunctions
    {
        public static int Ceiling(double value, int div)
        {
            return Ceiling((int)value, div);
        }
        public static int Ceiling(int value, int div)
        {
            return ((value / div) + 1) * div;
        }

        /// <summary>
        /// Always one step past the truncated quotient: (95, 10) gives 100, and (100, 10) gives
        /// 110.
        /// </summary>
        public static double Ceiling(double val, double div)
        {
            return ((int)(val / div) + 1) * div;
        }

        public static double Floor(double val, double div)
        {
            return (int)(val / div) * div;
        }
    }
}
