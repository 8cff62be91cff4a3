/*
 * Shows timeout and proxy values from a configuration object and raises ConfigChanged whenever a
 * text box loses focus or a check box is clicked, leaving the reading of new values to
 * subscribers. The window draws its own chrome: the title bar drags the window, and named edge
 * rectangles start a native resize through SendMessage on the handle captured at
 * SourceInitialized. On load it switches to manual sizing and centres itself over its owner, which
 * the owner can repeat by calling Owner_LocationChanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Runtime.InteropServices;

namespace SellaLin
{
	public partial class SettingsWindow : Window
	{
        #region Private Properties

		private HwndSource hwndSource;

        #endregion

        #region Public Events

		public event EventHandler ConfigChanged;

        #endregion

        #region Constructors

		public SettingsWindow(Configuration.ConfigData_Main configData)
		{
			this.InitializeComponent();

			LoadFromConfig(configData);

			this.SourceInitialized += new EventHandler(InitializeWindowSource);
		}
        
		/// <summary>
		/// Centres over the owner: owner Left 100 and Width 800 with own Width 400 give Left 100 +
		/// 400 - 200 = 300. A null Owner throws, and the exception is swallowed, leaving the
		/// position unchanged.
		/// </summary>
		public void Owner_LocationChanged()
		{
			try
			{
				this.Left = this.Owner.Left + (this.Owner.Width / 2) - (this.Width / 2);
				this.Top = this.Owner.Top + (this.Owner.Height / 2) - (this.Height / 2);
			}
			catch
			{ }
		}

        #endregion

        #region Private Methods

		// Fills in the fields of the window from the configuration.
		private void LoadFromConfig(Configuration.ConfigData_Main configData)
		{
			// A null config leaves the controls at their XAML defaults.
			if (configData != null)
			{
				txtConnectionTimeout.Text = configData.Timeout.ToString();
				cbUseProxy.IsChecked = configData.UseProxy;
				txtProxyIp.Text = configData.ProxyIP;
				txtProxyPort.Text = configData.ProxyPort.ToString();
			}
		}

		// Raises the ConfigChanged event.
		private void OnConfigChanged(EventArgs e)
		{
			// Copying the delegate first keeps a handler removed between the null check and the
			// call from causing a null invocation.
			EventHandler configChanged = ConfigChanged;
			if (configChanged != null)
				configChanged(this, e);
		}

        private void InitializeWindowSource(object sender, EventArgs e)
        {
            // Stored for ResizeWindow, which needs the native handle; a resize attempted before
            // SourceInitialized has fired would hit a null field.
            this.hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        private enum ResizeDirection
        {
			Left = 1,
			Right = 2,
			Top = 3,
			TopLeft = 4,
			TopRight = 5,
			Bottom = 6,
			BottomLeft = 7,
			BottomRight = 8,
        }

		private void ResizeWindow(ResizeDirection direction)
		{
			// wParam is 61440 plus the enum value, so BottomRight sends 61448; the enum numbers
			// must therefore stay as they are.
			SendMessage(hwndSource.Handle, 0x112, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
		}

        #endregion

        #region Event Handlers

        private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Switching to manual sizing after the first layout keeps the content-derived size but
			// lets the window be resized, and NaN returns gContent to automatic height.
			this.SizeToContent = System.Windows.SizeToContent.Manual;
			gContent.Height = Double.NaN;

			Owner_LocationChanged();
		}

		private void TitleBarGrid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
				this.DragMove();
		}

		/// <summary>
		/// Maps the sender rectangle's name to an edge, falling back to Top for unknown names, and
		/// starts a resize only while the left button is held. rs_MouseDown repeats the same
		/// mapping.
		/// </summary>
		private void rs_MouseMove(object sender, MouseEventArgs e)
		{
			Rectangle r = (Rectangle)sender;
			SettingsWindow.ResizeDirection direction = SettingsWindow.ResizeDirection.Top;

			switch (r.Name)
			{
				case "rs_Bottom":
					direction = ResizeDirection.Bottom;
					break;
				case "rs_Top":
					direction = ResizeDirection.Top;
					break;
				case "rs_Left":
					direction = ResizeDirection.Left;
					break;
				case "rs_Right":
					direction = ResizeDirection.Right;
					break;
				case "rs_TopLeft":
					direction = ResizeDirection.TopLeft;
					break;
				case "rs_TopRight":
					direction = ResizeDirection.TopRight;
					break;
				case "rs_BottomLeft":
					direction = ResizeDirection.BottomLeft;
					break;
				case "rs_BottomRight":
					direction = ResizeDirection.BottomRight;
					break;
			}

			if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
				ResizeWindow(direction);
		}
		private void rs_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Rectangle r = (Rectangle)sender;
			SettingsWindow.ResizeDirection direction = SettingsWindow.ResizeDirection.Top;

			switch (r.Name)
			{
				case "rs_Bottom":
					direction = ResizeDirection.Bottom;
					break;
				case "rs_Top":
					direction = ResizeDirection.Top;
					break;
				case "rs_Left":
					direction = ResizeDirection.Left;
					break;
				case "rs_Right":
					direction = ResizeDirection.Right;
					break;
				case "rs_TopLeft":
					direction = ResizeDirection.TopLeft;
					break;
				case "rs_TopRight":
					direction = ResizeDirection.TopRight;
					break;
				case "rs_BottomLeft":
					direction = ResizeDirection.BottomLeft;
					break;
				case "rs_BottomRight":
					direction = ResizeDirection.BottomRight;
					break;
			}

			if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
				ResizeWindow(direction);
		}

		private void Config_TextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			// IsInitialized guards against events raised while the window is still being built,
			// and handlers receive null EventArgs.
			if (this.IsInitialized)
				OnConfigChanged(null);
		}

		private void Config_CheckBox_Click(object sender, RoutedEventArgs e)
		{
			if (this.IsInitialized)
				OnConfigChanged(null);
		}

		/// <summary>
		/// Capturing the touch on svContent keeps later touch events routed to it until TouchUp
		/// releases the capture. Marking the events handled stops them bubbling further.
		/// </summary>
		private void svContent_TouchDown(object sender, TouchEventArgs e)
		{
			if (sender != null)
			{
				e.Handled = true;
				svContent.CaptureTouch(e.TouchDevice);
			}
		}
		private void svContent_TouchUp(object sender, TouchEventArgs e)
		{
			if (sender != null)
			{
				e.Handled = true;
				svContent.ReleaseTouchCapture(e.TouchDevice);
			}
		}

        #endregion
	}
}
