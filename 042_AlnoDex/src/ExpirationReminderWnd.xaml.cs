using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using WPFLocalizeExtension.Extensions;




namespace AlnoDex
{ 
  /// <summary>
  /// Interaction logic for ExpirationReminderWnd.xaml
  /// </summary>
  public partial class ExpirationReminderWnd : Window
  {
    #region Private Members

    CyteBex.LicenseHandler _licHandler = null;

    string _productVersion = "";
    string _licenseFilePath = "";
    int _productId;
    string _licServiceUrl = "";
    ExpirationReminderStatus _erStatus;
    #endregion

    #region Constructor

    /// <param name="daysRemaining">Number of days remaining before the
    /// license expires. 0 if it expires today, negative if already expired</param>
    /// <param name="licHandler">The license handler from the main program via context</param>
    /// <param name="licenseFilePath">Path to the license file maintained by the license handler</param>
    /// <param name="productId">Internal product ID used by the license service for the CapSure product</param>
    /// <param name="productVersion">The product version used by the license handler for a lease to main it's version info</param>
    public ExpirationReminderWnd(int daysRemaining
                                ,CyteBex.LicenseHandler licHandler
                                ,string licenseFilePath
                                ,int productId
                                ,string productVersion
                                ,string licServiceUrl)
    {
      InitializeComponent();

      // raise exception if license handler not set
      if( null == licHandler )
        throw new ArgumentNullException("ExpirationReminderWnd(): null LicenseHandler");

      // default status
      _erStatus = ExpirationReminderStatus.BlockAccess;

      _licHandler = licHandler;
      _licenseFilePath = licenseFilePath;
      _productId = productId;
      _productVersion = productVersion;
      _licServiceUrl = licServiceUrl;

      // license valid ?
      if( daysRemaining >= 1 )
      {
        // One day or more: the count is appended with no separator, e.g. "<text>12", so the
        // translation must carry its own spacing.
        string strDecline;
        LocExtension locExtDecline = new LocExtension("CapSure2:Translations:Days_remaining_for_CapSure_license");
        locExtDecline.ResolveLocalizedValue<string>(out strDecline);
        this.lblLine1.Content = strDecline + daysRemaining;
        this.lblLine2.Content = "";
      }
      else if( daysRemaining == 0 )
      {
        // label for license expire date today translation here
        string strExpToday;
        // Expiring today still allows Run Application.
        LocExtension locExtExpToday = new LocExtension("CapSure2:Translations:CapSure_license_expires_today");
        locExtExpToday.ResolveLocalizedValue<string>(out strExpToday);

        this.lblLine1.Content = strExpToday;
        this.lblLine2.Content = "";
      }
      else // license expired
      {
        // Negative days: Run Application is disabled. Activate New Key or Exit remain. With no
        // Closing handler, closing from the title bar returns BlockAccess.
        string strExpired;
        LocExtension locExtExpired = new LocExtension("CapSure2:Translations:CapSure_license_has_expired");
        locExtExpired.ResolveLocalizedValue<string>(out strExpired);
        this.lblLine1.Content = strExpired;

        string strExpiredMsg;
        LocExtension locExtExpiredMsg = new LocExtension("CapSure2:Translations:Please_obtain_a_new_license_to_continue_using_CapSure");
        locExtExpiredMsg.ResolveLocalizedValue<string>(out strExpiredMsg);
        this.lblLine2.Content = strExpiredMsg;

        // disable the RunApplication button to force activating a new key now
        this.btnRunApplication.IsEnabled = false;
      }
    }

    #endregion

    /// <summary>
    /// Read this after ShowDialog. It is BlockAccess unless Run Application was pressed or a new
    /// key was authenticated.
    /// </summary>
    public ExpirationReminderStatus GetExpirationReminderStatus()
    {
      return _erStatus;
    }

    private void btnActivateNewKey_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // A new ActivateNowWnd on each click. It prefills any key the handler still holds. If it
        // is cancelled or fails, the status stays BlockAccess and this window stays open.
        ActivateNowWnd anw = new ActivateNowWnd(this._licHandler, _licenseFilePath, _productId, _productVersion, _licServiceUrl);
        anw.ShowDialog();
        ActivateNowStatus anStatus  = anw.GetActivateNowStatus();

        if( anStatus == ActivateNowStatus.GrantAccess )
        {
          _erStatus = ExpirationReminderStatus.GrantAccess;
          this.Hide();
        }
        else
          _erStatus = ExpirationReminderStatus.BlockAccess;
      }
      catch(Exception ex)
      {
        _erStatus = ExpirationReminderStatus.BlockAccess;
      }
    }

    private void btnRunApplication_Click(object sender, RoutedEventArgs e)
    {
      // Grants access without renewal. This is only possible when daysRemaining is zero or more.
      _erStatus = ExpirationReminderStatus.GrantAccess;
      Hide();
    }

    private void btnExitApp_Click(object sender, RoutedEventArgs e)
    {
      Application.Current.Shutdown();
    }

  } // class
} // namespace
