/*
 * Collects a five-part license key and asks the LicenseHandler to authenticate it with the license
 * web service. The key can be typed segment by segment, or pasted whole. The window starts in
 * BlockAccess and switches to GrantAccess only when authentication succeeds, after which it hides
 * itself. The caller reads the outcome through GetActivateNowStatus once the dialog returns. A key
 * the handler already holds is split into the boxes at construction. Ctrl+V in the first box, or
 * the paste button, splits clipboard text the same way through PasteKey.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CyteBex;


namespace AlnoDex
{
  /// <summary>
  /// Interaction logic for ActivateNowWnd.xaml
  /// </summary>
  public partial class ActivateNowWnd : Window
  {
    #region Private Members
    LicenseHandler _licHandler = null;
    string _productVersion = "";
    string _licenseFilePath = "";
    int _productId;
    string _licServiceUrl = "";
    ActivateNowStatus _anStatus;
    /// <summary>
    /// Set by a Ctrl+V keypress in the first segment box and consumed by the next TextChanged on
    /// that box, so only pasted text gets split.
    /// </summary>
    bool _bIsPasteOperation = false;
    #endregion
    
    
    public ActivateNowWnd(LicenseHandler licHandler, string licenseFilePath, int productId
                         ,string productVersion, string licServiceUrl)
    {
      InitializeComponent();
      this.Topmost = true;  // to prevent its being popped under the main 
      // raise exception if license handler not set
      if( null == licHandler )
        throw new ArgumentNullException("ActivationReminderWnd(): null LicenseHandler");

      // default status
      _anStatus = ActivateNowStatus.BlockAccess;

      _licHandler = licHandler;
      _licenseFilePath = licenseFilePath;
      _productId = productId;
      _productVersion = productVersion;
      _licServiceUrl = licServiceUrl;

      // if customer already has a license key then copy it to the GUI control
      if( (null != _licHandler) && ( Guid.Empty != _licHandler._licenseKey ) )
        PasteKey(_licHandler._licenseKey.ToString());
    }

    public ActivateNowStatus GetActivateNowStatus()
    {
      return _anStatus;
    }

    private void btnActivateNow_Click(object sender, RoutedEventArgs e)
    {
      Guid licKey = Guid.Empty;
      string errorMsg;
      // Reset on every attempt so a failed retry never reports an earlier result.
      _anStatus = ActivateNowStatus.BlockAccess;
      try
      {
        // Trimmed boxes are joined with hyphens, e.g. "AB12", "CD34", "EF56", "GH78", "IJ90" give
        // "AB12-CD34-EF56-GH78-IJ90"; empty boxes still produce their hyphens.
        string licKeyNumeric = string.Format("{0}-{1}-{2}-{3}-{4}"
                                             , txtLicSegment1.Text.Trim()
                                             , txtLicSegment2.Text.Trim()
                                             , txtLicSegment3.Text.Trim()
                                             , txtLicSegment4.Text.Trim()
                                             , txtLicSegment5.Text.Trim() );

        // Note: 'false' parameter passed below means DO NOT overwrite the license key with the key returned from web service
        //  as we WANT to keep the key entered to CapSure
        errorMsg = "";
        AuthenticateLicenseStatus authStatus 
            = _licHandler.AuthenticateLicenseDataWithWebService(licKeyNumeric, _productId
                                   , _productVersion, _licServiceUrl, _licenseFilePath, false, out errorMsg);
        if( AuthenticateLicenseStatus.Authenticated == authStatus )
        {
          _anStatus = ActivateNowStatus.GrantAccess;
          Hide();
        }
        else
        {
          // errorMsg is whatever the handler returned through its out parameter; the window stays
          // open for another try.
          MessageBox.Show(errorMsg, "Authentication Failed");
        }
      }
      catch(Exception ex)
      {
        // Any exception leaves _anStatus at BlockAccess and the window open, with no message
        // shown.
        licKey = Guid.Empty;
      }
    }


    private void btnCancel_Click( object sender, RoutedEventArgs e )
    {
      Hide();
    }


    private void btnGetMachineId_Click(object sender, RoutedEventArgs e)
    {
      MachineIdWnd midw = new MachineIdWnd(_licHandler, _productId);
      midw.ShowDialog();
    }


    /// <summary>
    /// Keyboard.Modifiers must equal Control exactly, so Ctrl+Shift+V does not mark a paste.
    /// </summary>
    private void txtLicSegment1_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if ((e.Key == Key.V) && (Keyboard.Modifiers == ModifierKeys.Control))
      {
        _bIsPasteOperation = true;
      }
    }


    private void txtLicSegment1_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (_bIsPasteOperation)
      {
        try
        {
          string pastedTxtNumeric = txtLicSegment1.Text.Trim();
          // Setting the first box inside PasteKey raises this handler again while the flag is
          // still set; that nested call sees a single segment and changes nothing. Text that does
          // not split into exactly five pieces stays in the first box as pasted.
          this.PasteKey(pastedTxtNumeric);
        }
        catch
        {
        }
        _bIsPasteOperation = false;
      }
    }


    private void PasteKey(string pastedTxt)
    {
      if (pastedTxt != "")
      {
        string[] segments = pastedTxt.Split('-');
        if (segments.Length == 5)
        {
          txtLicSegment1.Text = segments[0].Trim();
          txtLicSegment2.Text = segments[1].Trim();
          txtLicSegment3.Text = segments[2].Trim();
          txtLicSegment4.Text = segments[3].Trim();
          txtLicSegment5.Text = segments[4].Trim();
        }
      }
    }
    
    private void btnPasteKey_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        string pastedTxtNumeric = Clipboard.GetText();
        this.PasteKey(pastedTxtNumeric);
      }
      catch
      {
      }
    }
  }  // class
}
