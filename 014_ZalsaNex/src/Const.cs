namespace ZalsaNex
{
    public static class Const
    {
        public const string EMPTY_STR = "";
    }
}
