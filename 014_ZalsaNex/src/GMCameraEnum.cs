/*
 * Camera models with Unknown at 0. Unused_3 to Unused_9 take the values matching their names.
 */
namespace ZalsaNex
{
    public enum GMCameraEnum
	{	
		Unknown	= 0,
        TEHD	= 1,
        TEHD2	= 2,
        Unused_3 = 3,
        Unused_4 = 4,
        Unused_5 = 5,
        Unused_6 = 6,
        Unused_7 = 7,
        Unused_8 = 8,
        Unused_9 = 9
    };
}
