/*
 * Connection types whose placeholder members fill values 2 through 8, so CylaroFN keeps the value
 * 9 and ClearSteth is the zero default.
 */
namespace ZalsaNex
{
    public enum ClearStethConnTypeEnum
	{	
		ClearSteth      = 0,
        ClearCast       = 1,
        placeholder2    = 2,
        placeholder3    = 3,
        placeholder4    = 4,
        placeholder5    = 5,
        placeholder6    = 6,
        placeholder7    = 7,
        placeholder8    = 8,
        CylaroFN        = 9
    };
}
