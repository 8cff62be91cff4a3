/*
 * Opens a window hosting a fresh CalibrationList. The list is linked to the caller's list while
 * the window is open and unlinked when it closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WPFLocalizeExtension.Engine;

namespace CapSure2.DrawingTool.UI
{
    /// <summary>
    /// Interaction logic for CalibrationListWrapper.xaml
    /// </summary>
    public partial class CalibrationListWrapper : Window
	{
		CalibrationList _calibrationList;
		
		public CalibrationListWrapper(CalibrationList originalCalibrationList)
		{
			InitializeComponent();
			
			this._calibrationList = new CalibrationList();
			_calibrationList.OriginalCalibrationList = originalCalibrationList;
			Grid.Children.Add(this._calibrationList);
		}
		
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Dropping the link on close keeps the hosted control from holding a reference to the
			// caller's list.
			_calibrationList.OriginalCalibrationList = null;
		}
    }
}
