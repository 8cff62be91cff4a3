/*
 * Maps a LinkCheckerOption to a new ILinkChecker; only CHECKLINKBYFILE is handled, and any other
 * option returns null.
 */
namespace TURNServer
{
    class LinkCheckerFactory<TKey>
    {
        public static ILinkChecker<TKey> CreateLinkChecker(LinkCheckerOption option)
        {
            ILinkChecker<TKey> linkChecker = null;

            switch (option)
            {
                case LinkCheckerOption.CHECKLINKBYFILE:
                    linkChecker = new CheckLinkByFile<TKey>();
                    break;
            }
            return linkChecker;
        }
    }
}
