/*
 * Kinds of vitals device, numbered from 0, with None set apart at 9999.
 */
namespace GM_WAVitalsManager
{
    enum VitalsDevices
    {
        WelchAllyn = 0,
        SpotCheckBT,
        SpotCheckUSB,
        VitalsRx,        
        None = 9999,
    }
}
