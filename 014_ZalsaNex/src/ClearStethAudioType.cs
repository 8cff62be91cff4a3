/*
 * Two audio directions: Input is 0, so it is the default, and Output is 1.
 */
namespace ZalsaNex
{
    public enum ClearStethAudioType
    {
        Input  = 0,
        Output = 1
    };
}
