/*
 * Builds the main window's whole control tree in code. InitializeComponent creates each control,
 * stores it in a field, nests it under its parent grid, tab or menu through AddTo, and subscribes
 * it to handlers defined in other parts of this partial class. The file also holds shared static
 * state: a UDP header size, a ping event and RIFF/WAVE header byte tags. It declares delegate
 * signatures for reading and setting individual control properties. Several thin wrappers forward
 * sending, logging and slider updates to other members.
 */
using System;
using Microsoft.Win32;
using RenviVex;
using System.IO.IsolatedStorage;
using System.Diagnostics;
using System.Collections.ObjectModel; //For ObservableCollection
using System.ComponentModel; //For INotifyPropertyChanged
using System.Timers;
using System.Threading;
using Timer = System.Timers.Timer; //conflict with another timer.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Management;
using System.Xml.Schema;
using System.Windows.Interop;
using System.Windows.Threading;
using Newtonsoft.Json;
using System.Numerics;

namespace MercuryControl
{
	/// <summary>	Interaction logic for MainWindow.xaml	</summary>
	public partial class MainWindow : Window
	{
		#region Ethernet Receive Members

		/// <summary>
		/// Declared as a mutable public static field rather than a const, so any code can reassign
		/// it at run time.
		/// </summary>
		public static int UDP_HEADER_SIZE = 12;
		static bool WaitingForSequence1 = false;
		static uint StartWaitForSequence1Tick = 0;

		#endregion

		#region Bluetooth Data

		/// <summary>
		/// Holds null until something assigns a window instance, so static code that reads it
		/// before then gets null.
		/// </summary>
		public static MainWindow MainWin = null;
		/// <summary>
		/// Created unsignaled; once Set it stays signaled and releases every waiter until it is
		/// Reset.
		/// </summary>
		public static System.Threading.ManualResetEvent GotPingEvent = new System.Threading.ManualResetEvent(false);
		/// <summary>
		/// Chunk tags and format code of a RIFF/WAVE header, kept as raw byte arrays so they can be
		/// copied into or compared against a byte buffer directly.
		/// </summary>
		static byte[] RIFF_HEADER = new byte[] { 0x52, 0x49, 0x46, 0x46 };  // "RIFF"
		static byte[] FORMAT_WAVE = new byte[] { 0x57, 0x41, 0x56, 0x45 };  // "WAVE"
		static byte[] FORMAT_TAG = new byte[] { 0x66, 0x6D, 0x74, 0x20 };  // "fmt "
		static byte[] AUDIO_FORMAT = new byte[] { 0x01, 0x00 }; // 1 =Uncompressed, Little Endian
		static byte[] SUBCHUNK_ID = new byte[] { 0x64, 0x61, 0x74, 0x61 }; // "data"

		#endregion

		#region Encounter Connect

		/// <summary> Enum describing connection status of Encounter Connect. </summary>
		public enum EncounterConnectConnectionStatus { NotConnected, Connected };

		#endregion

		#region Layout

		internal Grid MainLayoutGrid;
		internal Rectangle rect_Top;
		internal Grid TitleBarGrid;
		internal Image imgLanguage;
		internal ContextMenu cmUserStatus;
		internal MenuItem miEnglish;
		internal MenuItem miPortuguese;
		internal MenuItem miEspanol;
		internal MenuItem miFrancais;
		internal MenuItem miGerman;
		internal Image imgIcon;
		internal Image imgMin;
		internal Image imgClose;
		internal Image QualityImage;
		internal Grid gReceiveOnlyMode;
		internal Label lblRcvOnlyMode;
		internal Grid gMainWindow;
		internal Image imgRecord;
		internal Image imgRemoteRecord;
		internal Grid gNoiseBackground;
		internal Grid gNoiseGridLines;
		internal Grid gNoiseShape;
		internal Image btnRemote;
		internal Image imgStethEnabled;
		internal Image imgEQ;
		internal Image imgMute;
		internal Label lblCopyright1;
		internal Label lblCopyright2;
		internal Label lblVersion;
		internal Border bSettings;
		internal Grid gCylaro;
		internal Label lblTarget;
		internal ComboBox cbCylaroPin;
		internal Label lblPin;
		internal TextBox tbPin;
		internal Button btnPairCylaro;
		internal Grid gEqualizer;
		internal Label lblEqType;
		internal RadioButton rbBell;
		internal RadioButton rbDiaphragm;
		internal RadioButton rbExtended;
		internal Slider LimiterSlider;
		internal CheckBox cbEqualizer;
		internal CheckBox ThinklabsButton;
		internal Label lblEqualizerMin;
		internal Label lblEqualizerMax;
		internal Label lblEqualizerLimiter;
		internal Grid gConfiguration;
		internal TabControl CSTabs;
		internal TabItem tbAudioConfig;
		internal Grid gAudioConfig;
		internal Grid gAudioTab;
		internal Label lblAudioInDev;
		internal ComboBox cbAudioInput;
		internal Label lblAudioOutDev;
		internal ComboBox cbAudioOutput;
		internal Label lblAutoInputlevel;
		internal CheckBox checkboxLevelLocked;
		internal Slider sliderLockLevel;
		internal TabItem tbConnectivity;
		internal Grid gConnectivity;
		internal CheckBox EnableP2P_CheckBox;
		internal CheckBox BypassSTUN_CheckBox;
		internal CheckBox EnableUDPTurn_CheckBox;
		internal CheckBox EnableTCPTurn_CheckBox;
		internal TabItem tbNetworkStun;
		internal Grid gNetworkStun;
		internal CheckBox cbUseProxy;
		internal Label lblProxyIP;
		internal TextBox txtProxyIP;
		internal Label lblProxyPort;
		internal TextBox txtProxyPort;
		internal Label lblServers;
		internal ListBox lbServers;
		internal TabItem tbLocalIp;
		internal Grid gLocalIp;
		internal Label lblRcmdLocalIPToUse;
		internal Label lblRecommendedIp;
		internal CheckBox cbOverrideLocalIp;
		internal TextBox txtOverrideLocalIp;
		internal Label labelUDPPort;
		internal TextBox txtAudioUDPPort;
		internal Label lblZeroRandom;
		internal Image imgGMCSLogo;
		internal Grid gAdditionalSettings;
		internal Label lblAdditionalSettings;
		internal Rectangle rctAdditionalSettings;
		internal ComboBox StethPositionDropdown;
		internal ComboBoxItem cbiBaseRight;
		internal ComboBoxItem cbiBaseLeft;
		internal ComboBoxItem cbiApex;
		internal Label ListenLabel;

		/// <summary>
		/// Builds the controls in a fixed order, and the order matters. Children added to a Grid
		/// without row or column settings overlap, and later ones draw on top, so TitleBarGrid sits
		/// above rect_Top. Both of those route MouseDown to the same title bar handler. The
		/// window's Closing, KeyDown and Loaded events are subscribed first. TabItems and
		/// ComboBoxItems go into Items collections rather than through AddTo because they are not
		/// Panel children. Each tab's Content is a fresh Grid.
		/// </summary>
		private void InitializeComponent()
		{
			Closing += Window_Closing;
			KeyDown += MainWindow_KeyDown;
			Loaded += Window_Loaded;

			MainLayoutGrid = new Grid();
			Content = MainLayoutGrid;

			// Title bar
			rect_Top = AddTo(MainLayoutGrid, new Rectangle());
			rect_Top.MouseDown += TitleBarGrid_MouseDown;

			TitleBarGrid = AddTo(MainLayoutGrid, new Grid());
			TitleBarGrid.MouseDown += TitleBarGrid_MouseDown;

			imgLanguage = AddTo(TitleBarGrid, new Image());
			cmUserStatus = new ContextMenu();
			imgLanguage.ContextMenu = cmUserStatus;

			miEnglish = new MenuItem();
			miEnglish.Click += miEnglish_Click;
			cmUserStatus.Items.Add(miEnglish);

			miPortuguese = new MenuItem();
			miPortuguese.Click += miPortuguese_Click;
			cmUserStatus.Items.Add(miPortuguese);

			miEspanol = new MenuItem();
			miEspanol.Click += miEspanol_Click;
			cmUserStatus.Items.Add(miEspanol);

			miFrancais = new MenuItem();
			miFrancais.Click += miFrancais_Click;
			cmUserStatus.Items.Add(miFrancais);

			miGerman = new MenuItem();
			miGerman.Click += miGerman_Click;
			cmUserStatus.Items.Add(miGerman);

			imgIcon = AddTo(TitleBarGrid, new Image());

			imgMin = AddTo(TitleBarGrid, new Image());
			imgMin.MouseDown += imgMin_MouseDown;

			imgClose = AddTo(TitleBarGrid, new Image());
			imgClose.MouseDown += imgClose_MouseDown;

			QualityImage = AddTo(MainLayoutGrid, new Image());

			// Receive only mode
			gReceiveOnlyMode = AddTo(MainLayoutGrid, new Grid());
			lblRcvOnlyMode = AddTo(gReceiveOnlyMode, new Label());

			// Main window
			gMainWindow = AddTo(MainLayoutGrid, new Grid());

			imgRecord = AddTo(gMainWindow, new Image());
			imgRecord.MouseDown += imgRecord_MouseDown;

			imgRemoteRecord = AddTo(gMainWindow, new Image());
			imgRemoteRecord.MouseDown += imgRemoteRecord_MouseDown;

			gNoiseBackground = AddTo(gMainWindow, new Grid());
			gNoiseGridLines = AddTo(gMainWindow, new Grid());
			gNoiseShape = AddTo(gMainWindow, new Grid());

			btnRemote = AddTo(gMainWindow, new Image());
			btnRemote.MouseDown += btnRemote_Click;

			imgStethEnabled = AddTo(gMainWindow, new Image());
			imgStethEnabled.MouseDown += imgStethEnabled_MouseDown;

			imgEQ = AddTo(gMainWindow, new Image());
			imgEQ.MouseDown += imgEQ_MouseDown;

			imgMute = AddTo(gMainWindow, new Image());
			imgMute.MouseDown += imgMute_MouseDown;

			lblCopyright1 = AddTo(gMainWindow, new Label());
			lblCopyright2 = AddTo(gMainWindow, new Label());
			lblVersion = AddTo(gMainWindow, new Label());

			bSettings = AddTo(MainLayoutGrid, new Border());

			// Cylaro pairing
			gCylaro = AddTo(MainLayoutGrid, new Grid());
			lblTarget = AddTo(gCylaro, new Label());

			cbCylaroPin = AddTo(gCylaro, new ComboBox());
			cbCylaroPin.SelectionChanged += cbCylaroPin_SelectionChanged;

			lblPin = AddTo(gCylaro, new Label());
			tbPin = AddTo(gCylaro, new TextBox());

			btnPairCylaro = AddTo(gCylaro, new Button());
			btnPairCylaro.Click += btnPairCylaro_Click;

			// Equalizer
			gEqualizer = AddTo(MainLayoutGrid, new Grid());
			lblEqType = AddTo(gEqualizer, new Label());

			rbBell = AddTo(gEqualizer, new RadioButton());
			rbBell.Checked += rbBell_Checked;

			rbDiaphragm = AddTo(gEqualizer, new RadioButton());
			rbDiaphragm.Checked += rbDiaphragm_Checked;

			rbExtended = AddTo(gEqualizer, new RadioButton());
			rbExtended.Checked += rbExtended_Checked;

			LimiterSlider = AddTo(gEqualizer, new Slider());
			LimiterSlider.ValueChanged += LimiterSlider_ValueChanged;
			LimiterSlider.LostMouseCapture += LimiterSlider_LostMouseCapture;

			cbEqualizer = AddTo(gEqualizer, new CheckBox());
			cbEqualizer.Checked += cbEqualizer_Checked;
			cbEqualizer.Unchecked += cbEqualizer_Unchecked;

			ThinklabsButton = AddTo(gEqualizer, new CheckBox());
			ThinklabsButton.Checked += cbThinklabs_Checked;
			ThinklabsButton.Unchecked += cbThinklabs_Unchecked;

			lblEqualizerMin = AddTo(gEqualizer, new Label());
			lblEqualizerMax = AddTo(gEqualizer, new Label());
			lblEqualizerLimiter = AddTo(gEqualizer, new Label());

			// Configuration
			gConfiguration = AddTo(MainLayoutGrid, new Grid());
			CSTabs = AddTo(gConfiguration, new TabControl());

			// Audio tab
			tbAudioConfig = new TabItem();
			CSTabs.Items.Add(tbAudioConfig);
			gAudioConfig = new Grid();
			tbAudioConfig.Content = gAudioConfig;
			gAudioTab = AddTo(gAudioConfig, new Grid());

			lblAudioInDev = AddTo(gAudioTab, new Label());

			cbAudioInput = AddTo(gAudioTab, new ComboBox());
			cbAudioInput.LostFocus += ConfigItem_LostFocus;
			cbAudioInput.SelectionChanged += cbAudioInput_SelectionChanged;

			lblAudioOutDev = AddTo(gAudioTab, new Label());

			cbAudioOutput = AddTo(gAudioTab, new ComboBox());
			cbAudioOutput.LostFocus += ConfigItem_LostFocus;
			cbAudioOutput.SelectionChanged += cbAudioOutput_SelectionChanged;

			lblAutoInputlevel = AddTo(gAudioTab, new Label());

			checkboxLevelLocked = AddTo(gAudioTab, new CheckBox());
			checkboxLevelLocked.Checked += LevelLock_Checked;
			checkboxLevelLocked.Unchecked += LevelLock_Unchecked;

			sliderLockLevel = AddTo(gAudioTab, new Slider());
			sliderLockLevel.ValueChanged += sliderLockLevel_ValueChanged;
			sliderLockLevel.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(sliderLockLevel_DragCompleted));

			// Connectivity tab
			tbConnectivity = new TabItem();
			CSTabs.Items.Add(tbConnectivity);
			gConnectivity = new Grid();
			tbConnectivity.Content = gConnectivity;

			EnableP2P_CheckBox = AddTo(gConnectivity, new CheckBox());
			EnableP2P_CheckBox.LostFocus += ConfigItem_LostFocus;
			EnableP2P_CheckBox.Checked += EnableP2P_CheckBox_Checked;
			EnableP2P_CheckBox.Unchecked += EnableP2P_CheckBox_Unchecked;
			EnableP2P_CheckBox.Click += EnableP2P_CheckBox_Click;

			BypassSTUN_CheckBox = AddTo(gConnectivity, new CheckBox());
			BypassSTUN_CheckBox.Checked += BypassSTUN_CheckBox_Checked;
			BypassSTUN_CheckBox.LostFocus += ConfigItem_LostFocus;
			BypassSTUN_CheckBox.Unchecked += BypassSTUN_CheckBox_Unchecked;

			EnableUDPTurn_CheckBox = AddTo(gConnectivity, new CheckBox());
			EnableUDPTurn_CheckBox.LostFocus += ConfigItem_LostFocus;
			EnableUDPTurn_CheckBox.Checked += EnableUDPTurn_CheckBox_Checked;
			EnableUDPTurn_CheckBox.Unchecked += EnableUDPTurn_CheckBox_Unchecked;
			EnableUDPTurn_CheckBox.Click += EnableUDPTurn_CheckBox_Click;

			EnableTCPTurn_CheckBox = AddTo(gConnectivity, new CheckBox());
			EnableTCPTurn_CheckBox.LostFocus += ConfigItem_LostFocus;
			EnableTCPTurn_CheckBox.Checked += EnableTCPTurn_CheckBox_Checked;
			EnableTCPTurn_CheckBox.Unchecked += EnableTCPTurn_CheckBox_Unchecked;
			EnableTCPTurn_CheckBox.Click += EnableTCPTurn_CheckBox_Click;

			// Network tab
			tbNetworkStun = new TabItem();
			CSTabs.Items.Add(tbNetworkStun);
			gNetworkStun = new Grid();
			tbNetworkStun.Content = gNetworkStun;

			cbUseProxy = AddTo(gNetworkStun, new CheckBox());
			lblProxyIP = AddTo(gNetworkStun, new Label());

			txtProxyIP = AddTo(gNetworkStun, new TextBox());
			txtProxyIP.LostFocus += ConfigItem_LostFocus;

			lblProxyPort = AddTo(gNetworkStun, new Label());

			txtProxyPort = AddTo(gNetworkStun, new TextBox());
			txtProxyPort.LostFocus += ConfigItem_LostFocus;

			lblServers = AddTo(gNetworkStun, new Label());
			lbServers = AddTo(gNetworkStun, new ListBox());

			// Local IP tab
			tbLocalIp = new TabItem();
			CSTabs.Items.Add(tbLocalIp);
			gLocalIp = new Grid();
			tbLocalIp.Content = gLocalIp;

			lblRcmdLocalIPToUse = AddTo(gLocalIp, new Label());
			lblRecommendedIp = AddTo(gLocalIp, new Label());

			cbOverrideLocalIp = AddTo(gLocalIp, new CheckBox());
			cbOverrideLocalIp.LostFocus += cbOverrideLocalIp_LostFocus;

			txtOverrideLocalIp = AddTo(gLocalIp, new TextBox());
			txtOverrideLocalIp.LostFocus += txtOverrideLocalIp_LostFocus;

			labelUDPPort = AddTo(gLocalIp, new Label());

			txtAudioUDPPort = AddTo(gLocalIp, new TextBox());
			txtAudioUDPPort.LostFocus += ConfigItem_LostFocus;

			lblZeroRandom = AddTo(gLocalIp, new Label());

			imgGMCSLogo = AddTo(gConfiguration, new Image());

			// Additional settings
			gAdditionalSettings = AddTo(MainLayoutGrid, new Grid());
			lblAdditionalSettings = AddTo(gAdditionalSettings, new Label());

			rctAdditionalSettings = AddTo(gAdditionalSettings, new Rectangle());
			rctAdditionalSettings.MouseDown += rctAdditionalSettings_MouseDown;

			StethPositionDropdown = AddTo(gAdditionalSettings, new ComboBox());
			cbiBaseRight = new ComboBoxItem();
			StethPositionDropdown.Items.Add(cbiBaseRight);
			cbiBaseLeft = new ComboBoxItem();
			StethPositionDropdown.Items.Add(cbiBaseLeft);
			cbiApex = new ComboBoxItem();
			StethPositionDropdown.Items.Add(cbiApex);

			ListenLabel = AddTo(gAdditionalSettings, new Label());
		}

		/// <summary>
		/// Returns the same element typed as T, so one expression can create the control, insert it
		/// and assign its field. The UIElement constraint is what Panel.Children accepts, and
		/// adding an element that already has a visual parent throws.
		/// </summary>
		private static T AddTo<T>(Panel parent, T element) where T : UIElement
		{
			parent.Children.Add(element);
			return element;
		}

		#endregion

		#region Constructors.

		/// <summary>
		/// Tags every message with the MercuryControl source before handing it to the shared logger
		/// instance.
		/// </summary>
		static private void Trace(string x) { Logger.Instance.log(LogMsgSource.MercuryControl, x); }

		/// <summary>
		/// Short form that passes true for both leading flags of the four-argument overload.
		/// </summary>
		private void ShowAlertWindow(string Msg1, string Msg2)
		{
			ShowAlertWindow(true, true, Msg1, Msg2);
		}

		/// <summary>
		/// Hidden keeps the grid's layout space reserved, unlike Collapsed.
		/// </summary>
		private void SetReceiveOnlyGridVisibleHidden()
		{
			SetGridVisibility(gReceiveOnlyMode,	Visibility.Hidden);
		}

		#endregion

		#region Dev Notification Event

		/// <summary>
		/// The BStr attributes make the string parameters marshal as BSTRs when this delegate
		/// crosses to or from native code.
		/// </summary>
		public delegate void DevNotifyDelegate		(bool Inserted, [MarshalAs(UnmanagedType.BStr)] string VID, [MarshalAs(UnmanagedType.BStr)] string PID);

		#endregion

		#region Misc Methods

		/// <summary>
		/// Clears the input device selection only; the output combo is left as it is. If an item
		/// was selected, this raises SelectionChanged and runs cbAudioInput_SelectionChanged.
		/// </summary>
		private void ResetAudioDeviceSelection()
		{
			cbAudioInput.SelectedIndex = -1;
		}

		#endregion

		#region Delegates -------------------------------------------------------------------------

		/// <summary>
		/// Each delegate matches a getter or setter for one property of one control type, so it can
		/// wrap a method that touches a single control.
		/// </summary>
		private delegate void SetTabItemHeaderDelegate( TabItem control, string text, int width, int fontSize);
		private delegate void SetLabelDelegate(Label control, string text);
		private delegate void SetCheckBoxTextDelegate(CheckBox control, string text);
		private delegate void SetCheckBoxIsCheckedDelegate(CheckBox control, bool isChecked);
		private delegate void SetCheckBoxIsEnabledDelegate(CheckBox control, bool isEnabled);
		private delegate void SetRadioButtonTextDelegate(RadioButton control, string text);
		private delegate void SetRadioButtonIsCheckedDelegate(RadioButton control, bool isChecked);
		public delegate void SetButtonEnableDelegate(Button btn, bool value);
		private delegate void SetButtonTextDelegate(Button control, string text);
		private delegate void SetImageVisibilityDelegate(Image control, Visibility vis);
		private delegate void SetComboBoxIsEnabledDelegate(ComboBox control, bool isEnabled);
		private delegate void SetRadioButtonIsEnabledDelegate(RadioButton control, bool isEnabled);
		private delegate void SetComboBoxItemContentDelegate(ComboBoxItem control, string text);
		private delegate void SetBackgroundToResourceDelegate(Grid g, string brushKey);
		private delegate void SetImageMarginDelegate(Image control, Thickness pos);
		private delegate void SetSliderToolTipDelegate(Slider control, string text);
		private delegate void SetImgToolTipDelegate(Image control, string text);
		private delegate void SetGridVisibilityDelegate(Grid control, Visibility vis);
		private delegate void SetGridHeightDelegate(Grid control, int h);


		private delegate string GetButtonTextDelegate(Button control);
		private delegate string GetTextBoxDelegate(TextBox control);
		private delegate string GetImgToolTipDelegate(Image control);
		private delegate int GetComboBoxSelectedIndexDelegate(ComboBox control);
		private delegate object GetComboBoxSelectedItemDelegate(ComboBox control);
		private delegate bool GetCheckBoxIsEnabledDelegate(CheckBox control);
		private delegate bool GetCheckBoxIsCheckedDelegate(CheckBox control);
		private delegate bool GetRadioButtonIsCheckedDelegate(RadioButton control);
		private delegate double GetSliderValueDelegate(Slider Sldr);
		private delegate int GetSelectedAudioDeviceDelegate(ComboBox control);
		private delegate bool GetComboBoxIsEnabledDelegate(ComboBox control);
		private delegate bool GetRadioButtonIsEnabledDelegate(RadioButton control);

		private delegate void SetImageDelegate(Image img, string imgPath);
		private delegate void SetBorderVisibilityDelegate(Border control, Visibility vis);

		private delegate void ConfigDataChangedDelegate();
		public delegate void RaiseImageMouseDownEventDelegate(Image img);
		/// <summary>
		/// Receives a native-sized pointer to an audio buffer plus its length, so no managed array
		/// is needed.
		/// </summary>
		public delegate void ReceiveAudioDelegate_IntPtr(nint Buffer, int Size);

		private delegate void MoveNextToECDelegate();

		private delegate void ShowWindowDelegate(Window w);

		private delegate void ChangeTxtbTextDelegate(TextBox txtb, string text);

		#endregion

		#region Enums -----------------------------------------------------------------------------

		/// <summary>
		/// QuadPart shares its eight bytes with LowPart at offset 0 and HighPart at offset 4. On
		/// little-endian hardware, a QuadPart of 0x0000000100000002 reads back as LowPart 2 and
		/// HighPart 1.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Size = 8)]
		private struct LARGE_INTEGER
		{
			[FieldOffset(0)]
			public Int64 QuadPart;
			[FieldOffset(0)]
			public UInt32 LowPart;
			[FieldOffset(4)]
			public Int32 HighPart;
		}


		#endregion

		/// <summary>
		/// All four send methods pass the buffer unchanged to SendToRemoteUdp.
		/// </summary>
		private void SendToRemote(byte[] SendBuffer) => SendToRemoteUdp(SendBuffer);
		private void SendDataToRemote(byte[] SendBuffer) => SendToRemoteUdp(SendBuffer);
		private void SendPacketToRemote(byte[] SendBuffer) => SendToRemoteUdp(SendBuffer);
		private void SendBufferToRemote(byte[] SendBuffer) => SendToRemoteUdp(SendBuffer);

		/// <summary>
		/// Appends another item on each call, so calling it twice leaves two identical entries.
		/// </summary>
		private void AddNewScopeItem() => cbCylaroPin.Items.Add("Add New Scope");
		/// <summary>
		/// The ushort level widens implicitly to whatever SetLockLevelSlider takes.
		/// </summary>
		private void SetLockLevel(ushort Level) => SetLockLevelSlider(Level);
	}
}
