/*
 * Warns that an internet connection is required and decides whether the application may still run.
 * With one or more days remaining, the Run button stays enabled and the count is shown. At zero or
 * below, the button is disabled, leaving only exit. The status starts as BlockAccess and becomes
 * GrantAccess only through the Run button. The caller reads it with GetNoServerConnStatus.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using WPFLocalizeExtension.Extensions;




namespace AlnoDex
{ 
  /// <summary>
  /// Interaction logic for NoServerConnWnd.xaml
  /// </summary>
  public partial class NoServerConnWnd : Window
  {
    #region Private Members

    CyteBex.LicenseHandler _licHandler = null;

    string _productVersion = "";
    string _licenseFilePath = "";
    int _productId;
    string _licServiceUrl = "";
    /// <summary>
    /// Read by the caller after the window closes; closing it without the Run button leaves
    /// BlockAccess.
    /// </summary>
    NoServerConnStatus _erStatus;
    #endregion

    #region Constructor

    public NoServerConnWnd(int daysRemaining
                           , CyteBex.LicenseHandler licHandler
                           , string licenseFilePath
                           , int productId
                           , string productVersion
                           , string licServiceUrl)
    {
      InitializeComponent();

      // raise exception if license handler not set
      if( null == licHandler )
        throw new ArgumentNullException("NoServerConnWnd(): null LicenseHandler");

      // default status
      _erStatus = NoServerConnStatus.BlockAccess;

      _licHandler = licHandler;
      _licenseFilePath = licenseFilePath;
      _productId = productId;
      _productVersion = productVersion;
      _licServiceUrl = licServiceUrl;

      // The first line is the same in both branches; only the second line and the Run button
      // differ.
      string requireInternet;
      string daysBeforeTermination;

      LocExtension locExtRequireInternet = new LocExtension("CapSure2:Translations:CapSure_requires_a_connection_to_the_internet");
      locExtRequireInternet.ResolveLocalizedValue<string>(out requireInternet);

      // license still valid ?
      if( daysRemaining >= 1 )
      {
        lblLine1.Content = requireInternet;

        LocExtension locExtBeforeTermination = new LocExtension("CapSure2:Translations:Days_remaining_before_CapSure_will_stop_functioning");
        locExtBeforeTermination.ResolveLocalizedValue<string>(out daysBeforeTermination);
        // The count is appended with no space added: daysRemaining 3 gives the translated text
        // followed directly by "3".
        lblLine2.Content = daysBeforeTermination + daysRemaining;
      }
      else // license expired
      {
        lblLine1.Content = requireInternet;
        string internetMsg;
        LocExtension locExtInternetMsg = new LocExtension("CapSure2:Translations:Restart_CapSure_after_connecting_this_device_to_the_internet");
        locExtInternetMsg.ResolveLocalizedValue<string>(out internetMsg);
        lblLine2.Content = internetMsg;

        // disable the RunApplication button
        btnRunApplication.IsEnabled = false;
      }
    }

    #endregion

    public NoServerConnStatus GetNoServerConnStatus()
    {
      return _erStatus;
    }

    private void btnRunApplication_Click(object sender, RoutedEventArgs e)
    {
      _erStatus = NoServerConnStatus.GrantAccess;
      Hide();
    }

    /// <summary>
    /// Shuts the whole application down without changing the status.
    /// </summary>
    private void btnExitApp_Click(object sender, RoutedEventArgs e)
    {
      Application.Current.Shutdown();
    }
  } // class
} // namespace
