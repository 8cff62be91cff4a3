/*
 * Shows the machine identifier produced by the LicenseHandler together with the product id, each
 * under a localized title. BindData fills the labels once, from the constructor. The copy button
 * rebuilds the same pair of values as plain text on the clipboard.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using WPFLocalizeExtension.Extensions;




namespace AlnoDex
{
  /// <summary>
  /// Interaction logic for MachineIdWnd.xaml
  /// </summary>
  public partial class MachineIdWnd : Window
  {
    #region Private Members

    private const string PRODUCT_ID_TITLE = "The Product Id is: ";
    CyteBex.LicenseHandler _licHandler = null;
    int _productId;
    #endregion
    
    #region Constructor

    /// <param name="licHandler">The license handler from the main program via context</param>
    /// <param name="productId">Internal product ID used by the license service for the CapSure product</param>
    public MachineIdWnd(CyteBex.LicenseHandler licHandler, int productId)
    {
      InitializeComponent();

      // raise exception if license handler not set
      if( null == licHandler )
        throw new ArgumentNullException("MachineIdWnd(): null LicenseHandler");

      _licHandler = licHandler;
      _productId = productId;
      // Runs after the null check, so BindData can call the handler without testing it.
      this.BindData();
    }

    #endregion

    private void BindData()
    {
      string machineIdTitle;
      LocExtension locExtMachineId = new LocExtension("CapSure2:Translations:Machine_ID");
      locExtMachineId.ResolveLocalizedValue<string>(out machineIdTitle);
      lblMachineIdTitle.Content = machineIdTitle;

      // Text comes straight from MachineId2EncryptedNumericString; the label is not refreshed
      // afterwards.
      lblMachineId.Content = _licHandler.MachineId2EncryptedNumericString();

      string strProductId;
      LocExtension locExtProductId = new LocExtension("CapSure2:Translations:Product_ID");
      locExtProductId.ResolveLocalizedValue<string>(out strProductId);
      lblProductIdTitle.Content = strProductId;

      lblProductId.Content = _productId.ToString();

    }

    private void btnOk_Click( object sender, RoutedEventArgs e )
    {
      Hide();
    }

    private void btnCopy_Click(object sender, RoutedEventArgs e)
    {
      StringBuilder sbBuf = new StringBuilder();
      string strMachineId;
      LocExtension locExtMachineId = new LocExtension("CapSure2:Translations:Machine_ID");
      locExtMachineId.ResolveLocalizedValue<string>(out strMachineId);
      sbBuf.Append(strMachineId);
      // Nothing is inserted between title and value, so any separator must be part of the
      // translated title. The clipboard text ends up as title plus machine id, an empty line,
      // title plus product id, and another empty line.
      sbBuf.AppendLine(_licHandler.MachineId2EncryptedNumericString());
      sbBuf.AppendLine();

      string strProdId;
      LocExtension locExtProductId = new LocExtension("CapSure2:Translations:Product_ID");
      locExtProductId.ResolveLocalizedValue <string>(out strProdId);
      sbBuf.Append(strProdId);
      sbBuf.AppendLine(_productId.ToString());
      sbBuf.AppendLine();
      Clipboard.SetText(sbBuf.ToString());
    }
  } // class
} // namespace
