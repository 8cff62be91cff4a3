/*
 * Dialog for the equalizer settings. It copies three values from CSConfig.StateFlags (equalizer
 * type, on/off state and limiter level) into three radio buttons, a check box and a slider, and
 * writes the user's changes back into those flags. After each change it calls MainWnd.SetEqState
 * or MainWnd.SendEQSetting so the owner window can act on the new setting. The check box and radio
 * button handlers do nothing until MainWnd has been assigned. Limiter moves are collected while
 * the slider is dragged and sent once when mouse capture is released, and GetLimiterValue can be
 * read from any thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CSConfiguration;
using ISteth;

namespace MercuryControl
{
    /// <summary>
    /// Interaction logic for Equalizer2.xaml
    /// </summary>
    public partial class Equalizer2 : Window
    {
        /// <summary>
        /// Owner window that receives the equalizer notifications; it must be assigned before
        /// LoadSetup is called, since LoadSetup uses it without a null check.
        /// </summary>
        public MainWindow MainWnd = null;

        EqualizerData _eqData = new EqualizerData();

        /// <summary>
        /// Set on every slider value change and cleared once the value has been stored and sent, so
        /// a whole drag produces one SendEQSetting call instead of one per step.
        /// </summary>
        private bool _limiterChanged = false;

        public Equalizer2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the stored flags into the controls and pushes the on/off state to MainWnd.
        /// Assigning the controls here can also raise their Checked handlers, which write the same
        /// values back and may call SendEQSetting.
        /// </summary>
        public void LoadSetup()
        {
            //eq2 ---> this setup is for equalizer-v2
            radioButton1.IsChecked = (CSConfig.StateFlags.EQType == CSConfig.sSOIP_TYPES.SSOIP_BELL) ? true : false;
            radioButton2.IsChecked = (CSConfig.StateFlags.EQType == CSConfig.sSOIP_TYPES.SSOIP_DIAPHRAGM) ? true : false;
            radioButton3.IsChecked = (CSConfig.StateFlags.EQType == CSConfig.sSOIP_TYPES.SSOIP_EXTENDED_RANGE) ? true : false;
            checkBox1.IsChecked = CSConfig.StateFlags.EQActive;
            // IsChecked is nullable; comparing it with true treats null the same as false.
            if (checkBox1.IsChecked == true)
                MainWnd.SetEqState(EQState.On);
            else
                MainWnd.SetEqState(EQState.Off);
            LimiterSlider.Value = CSConfig.StateFlags.LimiterValue;

        }

        /// <summary>
        /// An indeterminate (null) check box state counts as inactive.
        /// </summary>
        public bool IsActive()
        {
            return (checkBox1.IsChecked.HasValue) ? (bool)checkBox1.IsChecked : false;
        }

        /// <summary>
        /// Tests the radio buttons in order; if none is checked it falls back to the value 0 cast
        /// to the enum.
        /// </summary>
        public CSConfig.sSOIP_TYPES EQType()
        {
            if (radioButton1.IsChecked == true)
                return CSConfig.sSOIP_TYPES.SSOIP_BELL;
            if (radioButton2.IsChecked == true)
                return CSConfig.sSOIP_TYPES.SSOIP_DIAPHRAGM;
            if (radioButton3.IsChecked == true)
                return CSConfig.sSOIP_TYPES.SSOIP_EXTENDED_RANGE;

            return (CSConfig.sSOIP_TYPES)0;
        }


        /// <summary>
        /// Stores the selected type and sends the setting one more time as the window closes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SetEQType();
        }

        private void radioButton1_Checked(object sender, RoutedEventArgs e)
        {
            SetEQType();
        }

        private void radioButton2_Checked(object sender, RoutedEventArgs e)
        {
            SetEQType();
        }

        private void radioButton3_Checked(object sender, RoutedEventArgs e)
        {
            SetEQType();
        }

        /// <summary>
        /// This can be called before the MainWnd is set, so MainWnd is checked first.
        /// </summary>
        private void SetEQType()
        {
            // Checked events can fire while InitializeComponent builds the controls and before the
            // owner assigns MainWnd, so both conditions must hold before any flag is written or
            // any setting is sent. If no button is checked, the stored type is left as it was, but
            // SendEQSetting still runs.
            if (this.IsInitialized && (MainWnd != null))
            {
                if (radioButton1.IsChecked == true)
                    CSConfig.StateFlags.EQType = CSConfig.sSOIP_TYPES.SSOIP_BELL;
                else if (radioButton2.IsChecked == true)
                    CSConfig.StateFlags.EQType = CSConfig.sSOIP_TYPES.SSOIP_DIAPHRAGM;
                else if (radioButton3.IsChecked == true)
                    CSConfig.StateFlags.EQType = CSConfig.sSOIP_TYPES.SSOIP_EXTENDED_RANGE;
                MainWnd.SendEQSetting();
            }
            
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Unlike LoadSetup, this does not call MainWnd directly; any notification comes from
            // the Checked handlers that these assignments raise.
            checkBox1.IsChecked = CSConfig.StateFlags.EQActive;
            // A stored type outside these three cases leaves the radio buttons unchanged.
            switch (CSConfig.StateFlags.EQType)
            {
                case CSConfig.sSOIP_TYPES.SSOIP_BELL:
                    radioButton1.IsChecked = true;
                    radioButton2.IsChecked = false;
                    radioButton3.IsChecked = false;
                    break;

                case CSConfig.sSOIP_TYPES.SSOIP_DIAPHRAGM:
                    radioButton1.IsChecked = false;
                    radioButton2.IsChecked = true;
                    radioButton3.IsChecked = false;
                    break;

                case CSConfig.sSOIP_TYPES.SSOIP_EXTENDED_RANGE:
                    radioButton1.IsChecked = false;
                    radioButton2.IsChecked = false;
                    radioButton3.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Skipped while MainWnd is null, so a check made before the owner is assigned is not
        /// stored in EQActive.
        /// </summary>
        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
            if (MainWnd != null)
            {
                CSConfig.StateFlags.EQActive = (bool)checkBox1.IsChecked;
                MainWnd.SetEqState(EQState.On);
            }
        }

        private void checkBox1_Unchecked(object sender, RoutedEventArgs e)
        {
            if (MainWnd != null)
            {
                CSConfig.StateFlags.EQActive = (bool)checkBox1.IsChecked;
                MainWnd.SetEqState(EQState.Off);
            }
        }


        //----------------------------------------------------------------------
        // Functions added to handle Title bar behaviors
        //----------------------------------------------------------------------
        private void TitleBarGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Begin dragging the window
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void LimiterSlider_ValueChanged(Object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _limiterChanged = true;
        }

        public delegate Double GetSliderValueDelegate(Slider Sldr);
        /// <summary>
        /// On the UI thread it reads the value directly. From any other thread it calls itself
        /// again through the slider's Dispatcher and blocks until the UI thread returns the value.
        /// </summary>
        private Double GetSliderValue(Slider Sldr)
        {
            Double val = 0.0;
            if (this.Dispatcher.CheckAccess()) // the calling thread owns the dispatcher, and hence the UI element
            {
                val = Sldr.Value;

            }
            else
            {

                GetSliderValueDelegate caller = new GetSliderValueDelegate(GetSliderValue);
                val = (Double)Sldr.Dispatcher.Invoke(caller, Sldr);

            }
            return val;
        }

        /// <summary>
        /// Lets code on threads other than the UI thread read the limiter level through the
        /// dispatcher hop in GetSliderValue.
        /// </summary>
        public Double GetLimiterValue()
        {
            return GetSliderValue(this.LimiterSlider);
        }


        /// <summary>
        /// Fires when a drag ends and mouse capture is released; only then is a changed limiter
        /// value stored and sent, once per drag. An exception while reading the value is swallowed,
        /// and the setting is still sent using the LimiterValue that was already stored.
        /// </summary>
        private void LimiterSlider_LostMouseCapture(Object sender, MouseEventArgs e)
        {
            if (_limiterChanged)
            {
                try
                {
                    Slider aSldr = (Slider)sender;
                    CSConfig.StateFlags.LimiterValue = this.GetLimiterValue();
                }
                catch { };

                MainWnd.SendEQSetting();
                _limiterChanged = false;
            }

        }
    }
}
