using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using WPFLocalizeExtension.Extensions;




namespace AlnoDex
{ 
  /// <summary>
  /// Interaction logic for ActivationReminderWnd.xaml
  /// </summary>
  public partial class ActivationReminderWnd : Window
  {
    #region Private Members

    CyteBex.LicenseHandler _licHandler = null;
    
    string _productVersion = "";
    string _licenseFilePath = "";
    int _productId;
    string _licServiceUrl = "";
    ActivationReminderStatus _arStatus;
    #endregion

    #region Constructor

    /// <param name="evalDaysRemaining">Number of evaluation days remaining before
    /// license expires. -1 if no evaluation days left</param>
    /// <param name="licHandler">The license handler from the main program via context</param>
    /// <param name="licenseFilePath">Path to the license file maintained by the license handler</param>
    /// <param name="productId">Internal product ID used by the license service for the CapSure product</param>
    /// <param name="productVersion">The product version used by the license handler for a lease to main it's version info</param>
    public ActivationReminderWnd(int evalDaysRemaining, CyteBex.LicenseHandler licHandler, string licenseFilePath, int productId
                                ,string productVersion, string licServiceUrl)
    {
      InitializeComponent();
      this.Topmost = true;  // to prevent its being popped under the main 
      // raise exception if license handler not set
      if( null == licHandler )
        throw new ArgumentNullException("ActivationReminderWnd(): null LicenseHandler");

      // default status
      _arStatus = ActivationReminderStatus.BlockAccess;

      _licHandler = licHandler;
      _licenseFilePath = licenseFilePath;
      _productId = productId;
      _productVersion = productVersion;
      _licServiceUrl = licServiceUrl;

      // evaluation still in effect ?
      if( evalDaysRemaining >= 0 )
      {
        // Zero still counts as evaluation. It shows the count with Activate Later enabled. Only
        // negative values force activation.
        string strDaysRemaining;
        LocExtension locExtDaysRemaining = new LocExtension("CapSure2:Translations:Days_remaining_in_the_demonstration_period_for_CapSure");
        locExtDaysRemaining.ResolveLocalizedValue<string>(out strDaysRemaining);
        // A space separates text and count, e.g. "<text> 5".
        this.lblLine1.Content = strDaysRemaining + " " + evalDaysRemaining;

        string strActReq;
        LocExtension locExtActReq = new LocExtension("CapSure2:Translations:After_the_demonstration_period_expires_you_will_be_required_to_activate_CapSure");
        locExtActReq.ResolveLocalizedValue<string>(out strActReq);
        this.lblLine2.Content = strActReq;
      }
      else // NO evaluation  left, you must register
      {
        // Negative days: Activate Later is disabled, so the user can only activate, press Exit, or
        // close the window.
        string strDemoExpired;
        LocExtension locExtDemoExpired = new LocExtension("CapSure2:Translations:Your_demonstration_period_for_CapSure_has_expired");
        locExtDemoExpired.ResolveLocalizedValue<string>(out strDemoExpired);
        this.lblLine1.Content = strDemoExpired;

        string strMustActivate;
        LocExtension locExtMustActivate = new LocExtension("CapSure2:Translations:Please_activate_CapSure_now_to_continue_using_the_application");
        locExtMustActivate.ResolveLocalizedValue<string>(out strMustActivate);
        this.lblLine2.Content = strMustActivate;

        // disable the ActivateLater button so user MUST activate now
        this.btnActivateLater.IsEnabled = false;
      }
    }

    #endregion

    /// <summary>
    /// Read this after ShowDialog. It is BlockAccess unless Activate Later was pressed or
    /// activation succeeded.
    /// </summary>
    public ActivationReminderStatus GetActivationReminderStatus()
    {
      return _arStatus;
    }

    private void btnActivateNow_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // A new ActivateNowWnd on each click. If it is cancelled or fails, the status stays
        // BlockAccess and this reminder stays open for another try.
        ActivateNowWnd anw = new ActivateNowWnd(this._licHandler, _licenseFilePath, _productId, _productVersion, _licServiceUrl);
        anw.ShowDialog();
        ActivateNowStatus anStatus  = anw.GetActivateNowStatus();

        if( anStatus == ActivateNowStatus.GrantAccess )
        {
          _arStatus = ActivationReminderStatus.GrantAccess;
          // Hide ends ShowDialog and keeps the status readable. Hide does not raise Closing, so
          // the shutdown below is not triggered.
          this.Hide();
        }
        else
          _arStatus = ActivationReminderStatus.BlockAccess;
      }
      catch(Exception ex)
      {
        _arStatus = ActivationReminderStatus.BlockAccess;
      }
    }

    private void btnActivateLater_Click(object sender, RoutedEventArgs e)
    {
      // Only reachable while evaluation days remain, because the button is disabled otherwise.
      _arStatus = ActivationReminderStatus.GrantAccess;
      Hide();
    }

    private void btnExitApp_Click(object sender, RoutedEventArgs e)
    {
      Application.Current.Shutdown();
    }

    /// <summary>
    /// Closing from the title bar is cancelled and the application shuts down instead. Access is
    /// only granted through the buttons that call Hide.
    /// </summary>
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      e.Cancel = true;
      Application.Current.Shutdown();
    }

  } // class
} // namespace
