/*
 * Holds the skin state the master window binds to: the active colour template, the active language
 * template, and the texts and visibilities of the title bars, logout link, next and end-session
 * buttons and patient information. Every value is a dependency property, so a change made through
 * its wrapper or by a binding reaches bound elements directly. The constructor and the two
 * active-template setters are protected, so only derived classes can create a manager or switch
 * style and language, while any caller can set the texts and visibilities.
 */
using System.Windows;

namespace CapSure2.Core.UserInterface.Skin
{
    /// <summary>
    /// Handles the management of all UserInterface Templates that apply to MasterWindow.
    /// </summary>
    public class WindowTemplatesManager : DependencyObject
    {
        /// <summary>
        /// Empty and protected, so instances come only from derived classes.
        /// </summary>
        protected WindowTemplatesManager()
        {
        }
        #region Style Properties
        /// <summary>
        /// Registered without metadata, so ActiveStyle is null until a derived class assigns one;
        /// bound elements must cope with that.
        /// </summary>
        public static readonly DependencyProperty ActiveStyleProperty =
            DependencyProperty.Register("ActiveStyle", typeof(WindowColorTemplate), typeof(WindowTemplatesManager));

        /// <summary>
        /// As a DependencyObject, this manager must be read and written on the thread that created
        /// it, normally the UI thread.
        /// </summary>
        public WindowColorTemplate ActiveStyle
        {
            get { return (WindowColorTemplate)GetValue(ActiveStyleProperty); }
            protected set { SetValue(ActiveStyleProperty, value); }
        }
        #endregion
        #region Language

        /// <summary>
        /// Likewise null until a derived class sets it through the protected setter.
        /// </summary>
        public static readonly DependencyProperty ActiveLanguageProperty =
           DependencyProperty.Register("ActiveLanguage", typeof(WindowLanguageTemplate), typeof(WindowTemplatesManager));

        public WindowLanguageTemplate ActiveLanguage
        {
            get { return (WindowLanguageTemplate)GetValue(ActiveLanguageProperty); }
            protected set { SetValue(ActiveLanguageProperty, value); }
        }
        #endregion
        #region Visibility Attributes
        /// <summary>
        /// No default is given, so this property and the other Visibility properties without
        /// metadata start at the enum's default value, Visible; the string properties start as
        /// null.
        /// </summary>
        public static readonly DependencyProperty WebLogoutVisibilityProperty =
            DependencyProperty.Register("WebLogoutVisibility", typeof(Visibility), typeof(WindowTemplatesManager));

        /// <summary>
        /// The wrapper only forwards to the dependency property; bindings and XAML bypass it, so
        /// logic placed in this setter would not run for them. The same holds for every wrapper
        /// below.
        /// </summary>
        public Visibility WebLogoutVisibility
        {
            get { return (Visibility)GetValue(WebLogoutVisibilityProperty); }
            set { SetValue(WebLogoutVisibilityProperty, value); }
        }

        public static readonly DependencyProperty WebLogoutTextProperty =
            DependencyProperty.Register("WebLogoutText", typeof(string), typeof(WindowTemplatesManager));

        public string WebLogoutText
        {
            get { return (string)GetValue(WebLogoutTextProperty); }
            set { SetValue(WebLogoutTextProperty, value); }
        }

        public static readonly DependencyProperty WebLogoutTextVisibilityProperty =
            DependencyProperty.Register("WebLogoutTextVisibility", typeof(Visibility), typeof(WindowTemplatesManager));

        public Visibility WebLogoutTextVisibility
        {
            get { return (Visibility)GetValue(WebLogoutTextVisibilityProperty); }
            set { SetValue(WebLogoutTextVisibilityProperty, value); }
        }

        /// <summary>
        /// The registered name must match the wrapper's name, because bindings and XAML resolve the
        /// property by that string; renaming one without the other breaks them.
        /// </summary>
        public static readonly DependencyProperty TitleBarTextProperty =
            DependencyProperty.Register("TitleBarText", typeof(string), typeof(WindowTemplatesManager));

        public string TitleBarText
        {
            get { return (string)GetValue(TitleBarTextProperty); }
            set { SetValue(TitleBarTextProperty, value); }
        }

        /// <summary>
        /// The explicit Visible default matches what the properties without metadata get
        /// implicitly, so the title bar shows unless it is hidden.
        /// </summary>
        public static readonly DependencyProperty TitleBarVisibilityProperty =
            DependencyProperty.Register("TitleBarVisibility", typeof(Visibility), typeof(WindowTemplatesManager), new UIPropertyMetadata(Visibility.Visible));

        public Visibility TitleBarVisibility
        {
            get { return (Visibility)GetValue(TitleBarVisibilityProperty); }
            set { SetValue(TitleBarVisibilityProperty, value); }
        }

        /// <summary>
        /// Text for the second title bar, kept separate from TitleBarText so each bar can be set
        /// and shown independently.
        /// </summary>
        public static readonly DependencyProperty TitleBar2TextProperty =
            DependencyProperty.Register("TitleBar2Text", typeof(string), typeof(WindowTemplatesManager));

        public string TitleBar2Text
        {
            get { return (string)GetValue(TitleBar2TextProperty); }
            set { SetValue(TitleBar2TextProperty, value); }
        }

        public static readonly DependencyProperty TitleBar2VisibilityProperty =
            DependencyProperty.Register("TitleBar2Visibility", typeof(Visibility), typeof(WindowTemplatesManager));

        public Visibility TitleBar2Visibility
        {
            get { return (Visibility)GetValue(TitleBar2VisibilityProperty); }
            set { SetValue(TitleBar2VisibilityProperty, value); }
        }

        public static readonly DependencyProperty TitleBarButtonsVisibilityProperty =
            DependencyProperty.Register("TitleBarButtonsVisibility", typeof(Visibility), typeof(WindowTemplatesManager));

        public Visibility TitleBarButtonsVisibility
        {
            get { return (Visibility)GetValue(TitleBarButtonsVisibilityProperty); }
            set { SetValue(TitleBarButtonsVisibilityProperty, value); }
        }

        public static readonly DependencyProperty TitleBarLogoVisibilityProperty =
            DependencyProperty.Register("TitleBarLogoVisibility", typeof(Visibility), typeof(WindowTemplatesManager));

        public Visibility TitleBarLogoVisibility
        {
            get { return (Visibility)GetValue(TitleBarLogoVisibilityProperty); }
            set { SetValue(TitleBarLogoVisibilityProperty, value); }
        }

        public static readonly DependencyProperty NextButtonVisibilityProperty =
            DependencyProperty.Register("NextButtonVisibility", typeof(Visibility), typeof(WindowTemplatesManager));

        public Visibility NextButtonVisibility
        {
            get { return (Visibility)GetValue(NextButtonVisibilityProperty); }
            set { SetValue(NextButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// End-session text and visibility are separate properties, so hiding the button leaves its
        /// text unchanged for when it is shown again.
        /// </summary>
        public static readonly DependencyProperty EndSessionButtonVisibilityProperty =
            DependencyProperty.Register("EndSessionButtonVisibility", typeof(Visibility), typeof(WindowTemplatesManager));

        public Visibility EndSessionButtonVisibility
        {
            get { return (Visibility)GetValue(EndSessionButtonVisibilityProperty); }
            set { SetValue(EndSessionButtonVisibilityProperty, value); }
        }

        public static readonly DependencyProperty EndSessionButtonTextProperty =
            DependencyProperty.Register("EndSessionButtonText", typeof(string), typeof(WindowTemplatesManager));

        public string EndSessionButtonText
        {
            get { return (string)GetValue(EndSessionButtonTextProperty); }
            set { SetValue(EndSessionButtonTextProperty, value); }

        }

        /// <summary>
        /// Patient information follows the same pattern: its text and visibility are set
        /// independently.
        /// </summary>
        public static readonly DependencyProperty PatientInfoVisibilityProperty =
            DependencyProperty.Register("PatientInfoVisibility", typeof(Visibility), typeof(WindowTemplatesManager));

        public Visibility PatientInfoVisibility
        {
            get { return (Visibility)GetValue(PatientInfoVisibilityProperty); }
            set { SetValue(PatientInfoVisibilityProperty, value); }
        }

        public static readonly DependencyProperty PatientInfoTextProperty =
            DependencyProperty.Register("PatientInfoText", typeof(string), typeof(WindowTemplatesManager));

        public string PatientInfoText
        {
            get { return (string)GetValue(PatientInfoTextProperty); }
            set { SetValue(PatientInfoTextProperty, value); }
        }
        #endregion
    }
}
