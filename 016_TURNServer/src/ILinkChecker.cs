using System;

namespace TURNServer
{
    /// <summary>
    /// Decides whether a new link may be created for a key (CheckLinkByFile).
    /// </summary>
    interface ILinkChecker<TKey>
    {
        void SetLog(Action<string> logMethod);
        bool Check(TKey key);
    }
}
