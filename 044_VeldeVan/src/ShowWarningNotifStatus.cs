/*
 * Carries the outcome of a license warning check: whether to show a warning, its text, and whether
 * it should close on its own.
 */
namespace VeldeVan
{
    public class ShowWarningNotifStatus
    {
        public bool _showWarning;
        public string _warningMessage;
        public bool _autoCloseWarning;

        public ShowWarningNotifStatus(bool showWarning, string warningMessage, bool autoCloseWarning)
        {
            SetValues(showWarning, warningMessage, autoCloseWarning);
        }

        /// <summary>
        /// The default means no warning with empty text; auto-close starts as true.
        /// </summary>
        public ShowWarningNotifStatus()
        {
            _showWarning = false;
            _warningMessage = "";
            _autoCloseWarning = true;
        }

        public void SetValues(bool showWarning, string warningMessage, bool autoCloseWarning)
        {
            _showWarning = showWarning;
            _warningMessage = warningMessage;
            _autoCloseWarning = autoCloseWarning;
        }
    }
}
