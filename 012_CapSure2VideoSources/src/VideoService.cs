/*
 * Manages the video sources a user can open, showing each one as a workspace that is either the
 * main view or a picture-in-picture window, and restores the open set between sessions. Sources
 * arrive through RegisterSource and sit in an available list bound to a selection panel. Opening
 * one with AddSource connects it, wraps it in a VideoSourceDecorator with a property page, builds
 * its workspace and wires every button to shared handlers that find their source through the
 * button's Tag. The class is exported through MEF as an IService; Init subscribes to the core's
 * lifecycle events, and most public calls post their work to the WPF dispatcher. Each open or
 * close rewrites a session string that _core_OnModulesLoaded parses on the next start.
 */
namespace CapSure2.VideoSources
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Resources;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using CapSure2.Core;
    using CapSure2.Core.Log;
    using CapSure2.Core.PictureInPicture;
    using CapSure2.Core.SettingsPersistence;
    using CapSure2.Core.UserInterface;
    using CapSure2.Core.UserInterface.WorkSpace;
    using CapSure2.Core.VideoService.BaseClasses;
    using CapSure2.Core.VideoService.Interfaces;

    /// <summary>
    /// Implementation of VideoService for the application
    /// Extends the concrete IVideoService and IService types and is exported with MEF export attributes
    /// </summary>
    [Export(typeof(IService))]
    internal class VideoService : VideoServiceBase, IService, IModuleBase
    {
        #region Fields

        /// <summary>
        /// Owner key and entry key under which the session string is kept in the settings
        /// persistence service.
        /// </summary>
        private const string VIDEO_SOURCES_SETTINGS_PERSISTENCE_KEY = "CapSure2.VideoSources.OpenedSources";
        /// <summary>
        /// Used as a set of separator characters when parsing, since Split receives ToCharArray(),
        /// so each carriage return or line feed splits on its own and empty pieces are dropped.
        /// Source names containing either character would therefore split apart on reload.
        /// </summary>
        private const string VIDEO_SOURCE_SEPARATOR = "\n\r";
        /// <summary>
        /// Separates the five numbers of a saved PIP entry: X, Y, width, height and z-index, in
        /// that order.
        /// </summary>
        private const string VIDEO_SOURCE_COORDINATE_SEPARATOR = " ";
        
        /// <summary>
        /// Set in Init; every service lookup goes through it, so no member that uses it works
        /// before Init runs.
        /// </summary>
        private ICore _core;
        /// <summary>
        /// Stays null until _core_OnServicesLoaded finds a logging service, which is why most
        /// logging calls check it first.
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// Filled by GetBorderColor just before the panel is shown and applied to the panel's
        /// border and background.
        /// </summary>
        private Brush mainWinBorder;

        /// <summary>
        /// Created in the constructor and kept for the service's lifetime; it is shown modally and
        /// hidden again, never recreated.
        /// </summary>
        private VideoSourcesWindow _servicePanel;
        /// <summary>
        /// Created once by whichever of the services-loaded or modules-loaded handlers finds it
        /// null, and cleared on shutdown.
        /// </summary>
        private ScreenScraper _scraper;

        /// <summary>
        /// Every registered source, unique by Name because RegisterSource rejects a repeated name;
        /// sources stay here while open.
        /// </summary>
        private List<IVideoSource> _registeredSources = new List<IVideoSource>();
        /// <summary>
        /// Registered sources that are not currently open. Bound as the combo's ItemsSource, so
        /// changes appear in the panel; AddSource removes from it and closing a source puts it
        /// back.
        /// </summary>
        private ObservableCollection<IVideoSource> _availableSources = new ObservableCollection<IVideoSource>();
        /// <summary>
        /// One decorator per open source, in the order they were opened. AddSource relies on Last()
        /// being the decorator it just added.
        /// </summary>
        private List<VideoSourceDecorator> _currentVideoSourceDecorators = new List<VideoSourceDecorator>();
        /// <summary>
        /// One property page per open source, bound to the panel's list view; the page of the main
        /// source is moved to index 0 when the main workspace changes.
        /// </summary>
        private ObservableCollection<PropertyPageHolder> _currentPropPages = new ObservableCollection<PropertyPageHolder>();

        #endregion

        #region Constructors

        /// <summary>
        /// The panel and its bindings are set up here rather than in Init so they exist before any
        /// source registers, because RegisterSource marshals through the panel's Dispatcher.
        /// </summary>
        public VideoService()
        {
            #region Service Panel
            // Make Panel Available before the modules are loaded on startup
            _servicePanel = new VideoSourcesWindow();

            // Populate Combobox ahead of time
            _servicePanel.availableSourcesCombo.ItemsSource = _availableSources;

            // Populate Listview ahead of time
            _servicePanel.currentSourcesListView.ItemsSource = _currentPropPages;

            // Hook up Events
            _servicePanel.addSourceBtn.Click += addSourceBtn_Click;
            // Choosing an entry opens it at once, so the combo and the add button both lead to
            // AddSource. Code that sets SelectedItem programmatically triggers this handler too
            // when the selection changes.
            _servicePanel.availableSourcesCombo.SelectionChanged += availableSourcesCombo_SelectionChanged;
            #endregion 

        }
        #endregion

        #region ComboBox Selection

        private void availableSourcesCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection yields null here, which AddSource ignores.
            var source = _servicePanel.availableSourcesCombo.SelectedItem as IVideoSource;
            AddSource(source);
            _servicePanel.Hide();
        }

        #endregion 

        #region Main Button

        private void addSourceBtn_Click(object sender, RoutedEventArgs e)
        {
            // sender and e are never read, which lets SetMainVideoSource and AddVideoSource call
            // this handler with nulls after setting SelectedItem.
            var source = _servicePanel.availableSourcesCombo.SelectedItem as IVideoSource;
            AddSource(source);
            _servicePanel.Hide();
        }

        #endregion 

        #region Event Handlers

        /// <summary>
        /// Opens a source and makes it the main workspace if none is set, otherwise a PIP window.
        /// The order matters: the decorator is added to _currentVideoSourceDecorators before the
        /// PIP placement reads Last(), and SaveSettings runs last so the stored session includes
        /// the new source.
        /// </summary>
        private void AddSource(IVideoSource videoSourceToOpen)
        {
            try
            {
                // A null source, from an empty selection or a cleared combo, ends the call with
                // nothing changed.
                if (videoSourceToOpen == null)
                    return;

                // Get User Interface and Picture in Picture Services and make sure they are available
                var userInterface = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
                var pictureInPictureService = _core.ServiceManager.GetService("CapSure2.PictureInPicture") as IPictureInPicture;

                // When a main workspace already exists the new source must become a PIP, so
                // without a PIP service the source is not opened at all. With an empty main
                // workspace the PIP service is not required.
                if (userInterface != null && !userInterface.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.IsEmpty())
                {
                    if (pictureInPictureService == null)
                        return; //if main workspace is set there should be a PIP service             
                }

                // Remove source from available and create property page window
                _availableSources.Remove(videoSourceToOpen);
                // Connect runs before the property page is read and before VideoControl is placed
                // into the workspace.
                videoSourceToOpen.Connect();

                // Create property page
                var propertyPageHolder = new PropertyPageHolder
                {
                    propPagePresenter =
                    {
                        Content = videoSourceToOpen.PropertyPage
                    }
                };

                // Create the video source decorator
                var videoSourceDecorator = new VideoSourceDecorator(videoSourceToOpen, propertyPageHolder);

                // The decorator links the source to its property page; closing, switching and
                // hiding all reach the source through it.
                _currentVideoSourceDecorators.Add(videoSourceDecorator);

                // Create workspace
                var workspace = userInterface.WorkSpaceManagerControl.WorkSpaceManager.CreateWorkSpace();

                // The workspace is later found again by this control, through
                // FindWorkSpaceByContent, when the source is closed, hidden or switched.
                workspace.PrimaryVideoLayer.Content = videoSourceToOpen.VideoControl;
                workspace.Source = videoSourceToOpen;

                var pipContent = new PictureInPictureContentForVideoSources(workspace.WorkSpaceContent);
                // The same PIP content object is stored on both the workspace and the decorator,
                // so the PIP service and the handlers refer to one window.
                workspace.PipContent = (IPictureInPictureContent)(videoSourceDecorator.PipContent = pipContent);

                // Register PIP Buttons
                pipContent.CloseButton.Tag = videoSourceDecorator;
                // The close, main and hide buttons carry the decorator as Tag; the shared handlers
                // cast Tag back to VideoSourceDecorator to know which source was clicked.
                pipContent.CloseButton.Click += removeSourceBtn_Click;

                pipContent.MainButton.Tag = videoSourceDecorator;
                pipContent.MainButton.Click += switchToMain_Click;

                pipContent.HideButton.Tag = videoSourceDecorator;
                pipContent.HideButton.Click += hidePip_Click;

                // Register event handlers for the propertyPageElements
                propertyPageHolder.closeSourceButton.Tag = videoSourceDecorator;
                // The property page repeats the PIP window's three buttons and routes them to the
                // same handlers.
                propertyPageHolder.closeSourceButton.Click += removeSourceBtn_Click;

                propertyPageHolder.switchToMainButton.Tag = videoSourceDecorator;
                propertyPageHolder.switchToMainButton.Click += switchToMain_Click;

                propertyPageHolder.hidePipButton.Tag = videoSourceDecorator;
                propertyPageHolder.hidePipButton.Click += hidePip_Click;
                
                // Play, pause and stop carry the raw source instead of the decorator, since their
                // handlers only call into the source.
                propertyPageHolder.playBtn.Tag = videoSourceToOpen;
                propertyPageHolder.playBtn.Click += playBtn_Click;
                
                propertyPageHolder.pauseBtn.Tag = videoSourceToOpen;
                propertyPageHolder.pauseBtn.Click += pauseBtn_Click;
                
                propertyPageHolder.stopBtn.Tag = videoSourceToOpen;
                propertyPageHolder.stopBtn.Click += stopBtn_Click;
                
                
                // Adding the page makes it appear in the panel's list view through the binding set
                // in the constructor.
                _currentPropPages.Add(propertyPageHolder);

                // The first source opened into an empty main workspace becomes main; every later
                // one is added to ActiveWorkSpaces and shown as a PIP.
                if (userInterface.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.IsEmpty())
                {
                    userInterface.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace = workspace;
                }
                else
                {
                    userInterface.WorkSpaceManagerControl.WorkSpaceManager.ActiveWorkSpaces.Add(workspace);
                }

                // Playback starts only after the workspace is placed.
                videoSourceToOpen.Play();

                // Move Secondary Video Sources to an Area that will not be occupied by the main work space once DSPlus is launched.
                if (userInterface.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace != workspace)
                {
                    // A new PIP always starts at X 640, Y 160 with size 160 by 90 and z-index 0;
                    // restoring a session overrides this with the saved rectangle afterwards.
                    var rect = new Rect(0, 0, 0, 0);

                    rect.X = 640;
                    rect.Y = 160;
                    rect.Width = 160;
                    rect.Height = 90;

                    // Last() is the decorator added above in this call, so this is the new
                    // source's PIP content.
                    var pipContent2 = _currentVideoSourceDecorators.Last().PipContent as IPictureInPictureContent;

                    if (pictureInPictureService != null)
                    {
                        pictureInPictureService.SetWindowRect(pipContent2, rect);
                        pictureInPictureService.SetZIndex(pipContent2, 0);
                    }
                }

                // Every successful open persists the session at once, including each open made
                // while restoring a session.
                SaveSettings();
            }
            catch (Exception exp)
            {
                // A failure is reported in a message box; steps already done, such as removing the
                // source from _availableSources or connecting it, are not undone.
                MessageBox.Show("AddSource: " + exp.Message);
            }
        }

        /// <summary>
        /// A simplified version of AddSource intended for LoadingPreviousSources/Restoring previously stopped session.
        /// It connects the source with its current dimensions and still dimensions.  
        /// </summary>
        /// <param name="videoSourceToOpen"></param>
        private void AddSource2(IVideoSource videoSourceToOpen)
        {
            // Same steps, checks and placement as AddSource; only the connect step differs.
            try
            {
                if (videoSourceToOpen == null)
                    return;

                // Get User Interface and Picture in Picture Services and make sure they are available
                var userInterface = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
                var pictureInPictureService = _core.ServiceManager.GetService("CapSure2.PictureInPicture") as IPictureInPicture;

                // As in AddSource, a second source is not opened when there is no PIP service.
                if (userInterface != null && !userInterface.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.IsEmpty())
                {
                    if (pictureInPictureService == null)
                        return; //if main workspace is set there should be a PIP service             
                }

                // Remove source from available and create property page window
                _availableSources.Remove(videoSourceToOpen);

                Size resolution = videoSourceToOpen.Dimensions;
                Size stillResolution = videoSourceToOpen.StillDimensions;
                // Reads the size the source reports before connecting and passes it back in, so a
                // reconnected source keeps its current video and still-image sizes.
                videoSourceToOpen.Connect2(resolution, stillResolution);

                // Create property page
                var propertyPageHolder = new PropertyPageHolder
                {
                    propPagePresenter =
                    {
                        Content = videoSourceToOpen.PropertyPage
                    }
                };

                

                // Create the video source decorator
                var videoSourceDecorator = new VideoSourceDecorator(videoSourceToOpen, propertyPageHolder);

                // Added before the PIP placement below, which reads Last().
                _currentVideoSourceDecorators.Add(videoSourceDecorator);

                // Create workspace
                var workspace = userInterface.WorkSpaceManagerControl.WorkSpaceManager.CreateWorkSpace();

                workspace.PrimaryVideoLayer.Content = videoSourceToOpen.VideoControl;
                workspace.Source = videoSourceToOpen;

                var pipContent = new PictureInPictureContentForVideoSources(workspace.WorkSpaceContent);
                // One PIP content object shared by the workspace and the decorator.
                workspace.PipContent = (IPictureInPictureContent)(videoSourceDecorator.PipContent = pipContent);

                // Register PIP Buttons
                pipContent.CloseButton.Tag = videoSourceDecorator;
                // The same Tag and handler wiring as AddSource, so reopened sources behave the
                // same way.
                pipContent.CloseButton.Click += removeSourceBtn_Click;

                pipContent.MainButton.Tag = videoSourceDecorator;
                pipContent.MainButton.Click += switchToMain_Click;

                pipContent.HideButton.Tag = videoSourceDecorator;
                pipContent.HideButton.Click += hidePip_Click;

                // Register event handlers for the propertyPageElements
                propertyPageHolder.closeSourceButton.Tag = videoSourceDecorator;
                // Property page buttons also carry the decorator as Tag.
                propertyPageHolder.closeSourceButton.Click += removeSourceBtn_Click;

                propertyPageHolder.switchToMainButton.Tag = videoSourceDecorator;
                propertyPageHolder.switchToMainButton.Click += switchToMain_Click;

                propertyPageHolder.hidePipButton.Tag = videoSourceDecorator;
                propertyPageHolder.hidePipButton.Click += hidePip_Click;

                // Play, pause and stop carry the source itself.
                propertyPageHolder.playBtn.Tag = videoSourceToOpen;
                propertyPageHolder.playBtn.Click += playBtn_Click;

                propertyPageHolder.pauseBtn.Tag = videoSourceToOpen;
                propertyPageHolder.pauseBtn.Click += pauseBtn_Click;

                propertyPageHolder.stopBtn.Tag = videoSourceToOpen;
                propertyPageHolder.stopBtn.Click += stopBtn_Click;


                // Shown in the panel's list view through the binding.
                _currentPropPages.Add(propertyPageHolder);

                // First source into an empty main workspace becomes main; others become PIPs.
                if (userInterface.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.IsEmpty())
                {
                    userInterface.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace = workspace;
                }
                else
                {
                    userInterface.WorkSpaceManagerControl.WorkSpaceManager.ActiveWorkSpaces.Add(workspace);
                }

                // Starts playback after placement.
                videoSourceToOpen.Play();

                // Move Secondary Video Sources to an Area that will not be occupied by the main work space once DSPlus is launched.
                if (userInterface.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace != workspace)
                {
                    // Reopened PIPs get the same fixed starting rectangle and z-index 0 as in
                    // AddSource.
                    var rect = new Rect(0, 0, 0, 0);

                    rect.X = 640;
                    rect.Y = 160;
                    rect.Width = 160;
                    rect.Height = 90;

                    // The decorator added in this call.
                    var pipContent2 = _currentVideoSourceDecorators.Last().PipContent as IPictureInPictureContent;

                    if (pictureInPictureService != null)
                    {
                        pictureInPictureService.SetWindowRect(pipContent2, rect);
                        pictureInPictureService.SetZIndex(pipContent2, 0);
                    }
                }

                // Persists the session after every reopened source.
                SaveSettings();
            }
            catch (Exception exp)
            {
                // Failures are shown with the same "AddSource" prefix as AddSource.
                MessageBox.Show("AddSource: " + exp.Message);
            }
        }

        /// <summary>
        /// Returns the registered source with the given name if no open decorator wraps it,
        /// otherwise null. Because registered names are unique, at most one source can match. Used
        /// when restoring a session so a name already open is not opened twice.
        /// </summary>
        private IVideoSource FindUnusedVideoSourceByName(string name)
        {
            foreach (IVideoSource source in _registeredSources)
            {
                // Equals is case-sensitive, so a saved name must match the registered name
                // exactly.
                if (source.Name.Equals(name))
                {
                    bool bSourceAlreadyUsed = false;
                    // The inner loop checks every open decorator without stopping early; the
                    // answer only depends on whether any one matched.
                    foreach (VideoSourceDecorator sourceDecorator in _currentVideoSourceDecorators)
                    {
                        if (source == sourceDecorator.InnerSource)
                        {
                            bSourceAlreadyUsed = true;
                        }
                    }

                    if (!bSourceAlreadyUsed)
                        return source;
                }
            }

            // No source with that name, or the one with that name is already open.
            return null;
        }

        private void stopBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the source itself, set in AddSource or AddSource2.
            var videoSource = ((Button)sender).Tag as IVideoSource;
            videoSource.Stop();
        }

        private void pauseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the source, as for the stop button.
            var videoSource = ((Button)sender).Tag as IVideoSource;
            videoSource.Pause();
        }

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the source, as for the stop button.
            var videoSource = ((Button)sender).Tag as IVideoSource;
            videoSource.Play();
        }

        /// <summary>
        /// Closes one source: removes its page and decorator, returns it to the available list,
        /// deletes its workspace, disconnects it and saves the session. ClearVideoSources and
        /// ResetVideoSources reach this method by raising Click on each page's close button.
        /// </summary>
        private void removeSourceBtn_Click(object sender, RoutedEventArgs e)
        {
            // Both the PIP close button and the page close button carry the decorator as Tag, so
            // either one reaches this method.
            var videoSourceDecorator = ((Button)sender).Tag as VideoSourceDecorator;

            var propPage = videoSourceDecorator.PropertyPageHolder;
            _currentPropPages.Remove(propPage);

            _currentVideoSourceDecorators.Remove(videoSourceDecorator);

            // A source that was unregistered while open is not offered again in the combo.
            if (_registeredSources.Contains(videoSourceDecorator.InnerSource))
            {
                _availableSources.Add(videoSourceDecorator.InnerSource);
            }

            // Remove the workspace
            var uiService = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
            // The workspace is located by the video control placed in it when the source was
            // opened.
            var ws = uiService.WorkSpaceManagerControl.WorkSpaceManager.FindWorkSpaceByContent(videoSourceDecorator.VideoControl);
            uiService.WorkSpaceManagerControl.WorkSpaceManager.DeleteWorkSpace(ws);
            
            // Disconnect comes after the workspace is deleted, so the workspace no longer shows
            // the control when the source stops.
            videoSourceDecorator.Disconnect();

            // Persists the shrunken set so a restart does not reopen the closed source.
            SaveSettings();
        }

        /// <summary>
        /// Makes the clicked PIP the main workspace; clicking the main source's own button does
        /// nothing, and nothing happens without a PIP service.
        /// </summary>
        private void switchToMain_Click(object sender, RoutedEventArgs e)
        {
            var videoSourceDecorator = ((Button)sender).Tag as VideoSourceDecorator;

            // Demote old main workspace as picture in picture
            var uiService = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
            var ws = uiService.WorkSpaceManagerControl.WorkSpaceManager.FindWorkSpaceByContent(videoSourceDecorator.VideoControl);

            if (uiService.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace != ws)
            {
                var pipService = _core.ServiceManager.GetService("CapSure2.PictureInPicture") as IPictureInPicture;

                if (pipService != null)
                {
                    // The clicked PIP's rectangle and the current main's PIP content are stored on
                    // the PIP service before SwitchMainWorkSpace. The order matters: after the
                    // switch, MainWorkSpace already refers to the clicked workspace, so reading it
                    // then would give the wrong window.
                    var pipRect = pipService.GetWindowRect(ws.PipContent);
                    pipService.PreviousPIPRect = pipRect;
                    pipService.PreviousMainWindow = uiService.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.PipContent;
                    uiService.WorkSpaceManagerControl.WorkSpaceManager.SwitchMainWorkSpace(ws);
                }
               


            }
        }

        private void hidePip_Click(object sender, RoutedEventArgs e)
        {
            var videoSourceDecorator = ((Button)sender).Tag as VideoSourceDecorator;

            var uiService = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
            var ws = uiService.WorkSpaceManagerControl.WorkSpaceManager.FindWorkSpaceByContent(videoSourceDecorator.VideoControl);

            // Only PIP windows can be hidden or shown; the main workspace is left as it is.
            if (ws != uiService.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace)
            {
                var pipService = _core.ServiceManager.GetService("CapSure2.PictureInPicture") as IPictureInPicture;

                // Flips the PIP window's visibility each time, so a second click shows it again.
                pipService.ToggleVisibility((IPictureInPictureContent)videoSourceDecorator.PipContent);
            }
        }

        /// <summary>
        /// Flips the hide and switch-to-main buttons together. WorkSpaceManager_WorkSpaceChanged
        /// calls it for the old and the new main source, so the new main's buttons disappear and
        /// the old main's reappear.
        /// </summary>
        private void TogglePropertyPageButtonsVisibilityForMainSource(PropertyPageHolder pph)
        {
            ToggleButtonVisibility(pph.hidePipButton);
            ToggleButtonVisibility(pph.switchToMainButton);
        }

        private void ToggleButtonVisibility(Button button)
        {
            // Only Hidden and Visible are swapped; a Collapsed button is left unchanged.
            switch (button.Visibility)
            {
                case Visibility.Hidden:
                    button.Visibility = Visibility.Visible;
                    break;
                case Visibility.Visible:
                    button.Visibility = Visibility.Hidden;
                    break;
            }
        }

        #endregion

        #region IVideoService Implementation

        /// <summary>
        /// Shows the source panel modally unless it is already visible, restyled to the active
        /// skin. Top sits 40 below the given top, and Left right-aligns the panel to the given
        /// area: with left 100, width 1280 and a panel 300 wide, Left is 1280 - 300 + 100 = 1080.
        /// </summary>
        public override void ShowVideoSourceWindow(double top, double left, double width)
        {
            if (_servicePanel.Visibility != Visibility.Visible)
            {
                GetBorderColor();
                _servicePanel.VideoSourcesBorder.BorderBrush = mainWinBorder;
                _servicePanel.MainLayoutGrid.Background = mainWinBorder;

                _servicePanel.Top = top + 40;
                _servicePanel.Left = width - _servicePanel.Width + left;
    
                // ShowDialog blocks until the panel is closed or hidden; choosing a source hides
                // it in both handlers above.
                _servicePanel.ShowDialog();
            }



        }

        /// <summary>
        /// Hides the panel only when it is visible.
        /// </summary>
        public override void HideVideoSourceWindow()
        {
            if (_servicePanel.Visibility == Visibility.Visible)
            {
                _servicePanel.Hide();
            }
        }

        /// <summary>
        /// Adds a source whose name is not yet registered and offers it in the combo; a second
        /// source with an already registered name is ignored entirely. The registered list is
        /// changed on the calling thread, while the combo's collection is changed on the panel's UI
        /// thread.
        /// </summary>
        public override void RegisterSource(IVideoSource source)
        {
            if (_registeredSources.Where(s => s.Name == source.Name).Count() == 0)
            {
                _registeredSources.Add(source);
                // Invoke waits for the UI thread, so the source is already offered in the combo
                // when this call returns.
                _servicePanel.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        // Rechecks by name on the UI thread so the combo never lists two sources
                        // with the same name.
                        if (_availableSources.Where(s => s.Name == source.Name).Count() == 0)
                        {
                            _availableSources.Add(source);
                        }
                    })
                );
            }
        }

        // Ensure an unregister event only fires on the UI thread
        public override void UnregisterSource(IVideoSource source)
        {
            // Removal from the registered list happens at once; an open source stays open, and
            // removeSourceBtn_Click will not return it to the available list later.
            _registeredSources.Remove(source);
            // BeginInvoke only queues the removal, so the combo may still list the source briefly
            // after this call returns.
            _servicePanel.Dispatcher.BeginInvoke(new Action(() =>
            {
                _availableSources.Remove(source);
            }));

        }

        /// <summary>
        /// The first connected decorator whose video control is the main workspace's content, or
        /// null when none matches.
        /// </summary>
        public override IVideoSource MainSource
        {
            get
            {
                var ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
                return
                    _currentVideoSourceDecorators.FirstOrDefault(
                        dec =>
                        dec.IsConnected &&
                        (dec.VideoControl == ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.PrimaryVideoLayer.Content));
            }
            // The main source can only be changed through SetMainVideoSource,
            // ChangeMainVideoSource or the switch-to-main button.
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Set the primary video source to the given name
        /// </summary>
        /// <param name="source"> Source Name</param>
        public override void SetMainVideoSource(string source)
        {
            try
            {
                // All the work is queued on the application's dispatcher at Normal priority; the
                // try block only guards the queueing, so errors raised inside the queued action
                // are not caught here.
                var dispacher = System.Windows.Application.Current.Dispatcher;
                dispacher.BeginInvoke(new Action(() =>
                {

                    // Closes every open source before opening the named one, so the named source
                    // opens into an empty main workspace and becomes main.
                    while (_currentPropPages.Count > 0)
                    {
                        ClearVideoSources();
                    }
                    // ToList() copies the collection because opening a source removes it from
                    // _availableSources during the loop.
                    foreach (var availableSource in _availableSources.ToList())
                    {
                        if (availableSource.Name == source)
                        {
                            _logger.Debug("Adding main source: " + availableSource.Name + " -- Source Name: " + source);
                            // Setting SelectedItem raises SelectionChanged when the selection
                            // changes, which also runs AddSource; the direct call below works off
                            // the same SelectedItem.
                            _servicePanel.availableSourcesCombo.SelectedItem = availableSource;
                            // If no available source has this name, nothing is opened and the
                            // session is left with no open sources.
                            addSourceBtn_Click(null, null);
                            break;
                        }
                    }

                }), System.Windows.Threading.DispatcherPriority.Normal, null);
            }
            catch (Exception e)
            {
                _logger.Debug(e.ToString());
            }
        }

        /// <summary>
        ///  Add a Video Source
        /// </summary>
        /// <param name="source">video source name</param>
        public override void AddVideoSource(string source)
        {

            try
            {
                // Queued on the application's dispatcher like SetMainVideoSource, so calls made in
                // sequence run in that order.
                var dispacher = System.Windows.Application.Current.Dispatcher;
                dispacher.BeginInvoke(new Action(() =>
                {


                    // Opens the first available source with a matching name; a source that is
                    // already open or unknown is skipped silently.
                    foreach (var availableSource in _availableSources.ToList())
                    {
                        if (availableSource.Name == source)
                        {
                            _logger.Debug("Adding source: " + availableSource.Name + " -- Source Name: " + source);
                            _servicePanel.availableSourcesCombo.SelectedItem = availableSource;
                            // Opened after the current main exists, so AddSource makes it a PIP
                            // unless the main workspace is empty.
                            addSourceBtn_Click(null, null);
                            break;
                        }
                    }

                }), System.Windows.Threading.DispatcherPriority.Normal, null);
            }
            catch (Exception e)
            {
                _logger.Debug(e.ToString());
            }

        }

        /// <summary>
        /// Clear all PIP and Main Source
        /// </summary>
        public override void ClearVideoSources()
        {
            // Runs on the caller's thread and closes each open source through its close button,
            // which routes to removeSourceBtn_Click.
            try
            {
                
                // ToList() is needed because each close removes the page from _currentPropPages
                // while the loop is running; enumerating the live collection would throw.
                foreach (var propPage in _currentPropPages.ToList())
                {
                    _logger.Debug("Removing source: " + propPage.Name);
                    propPage.closeSourceButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }

            }
            catch (Exception e)
            {
                _logger.Debug(e.ToString());
            }

        } 

        /// <summary>
        /// Asks the registered source whose name matches the current main to refresh its still
        /// resolution. MainVideoSource is called on each pass; if no main is set it returns an
        /// empty string and nothing matches.
        /// </summary>
        public override void UpdateVideoSource()
        {
            
            foreach (var source in _registeredSources.ToList())
            {
                if (source.Name == MainVideoSource())
                {
                    source.UpdateStillResolution();
                    break;
                }
            }

        }

        /// <summary>
        /// Clears all PIP and Main Sources and reinsert the sources back that were available before invokation
        /// </summary>
        public override void ResetVideoSources()
        {
            // The parameterless override delegates to the routed-event overload with null
            // arguments, neither of which is read.
            ResetVideoSources(null, null);
        }

        /// <summary>
        /// Closes every open source and reopens the same names through AddSource2, so each
        /// reconnects with its current dimensions. For open sources A as main and B as PIP, both
        /// close, then A is reopened first and becomes main, then B as a PIP.
        /// </summary>
        public void ResetVideoSources(object sender, RoutedEventArgs e)
        {
            // Names are captured before the dispatch, so the list reflects the sources open at the
            // moment of the call, not after the queued work runs.
            List<string> sources = new List<string>();
            foreach (var source in _currentVideoSourceDecorators)
            {
                sources.Add(source.Name);
            }
            
            try
            {
                var dispacher = System.Windows.Application.Current.Dispatcher;
                dispacher.BeginInvoke(new Action(() =>
                {
                    // ToList() copy because each close removes its page from the collection.
                    foreach (var propPage in _currentPropPages.ToList())
                    {
                        propPage.closeSourceButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    // Sources reopen in their original open order. A name no longer in
                    // _availableSources, such as an unregistered source, is skipped.
                    foreach (var source in sources)
                    {
                        foreach (var availableSource in _availableSources.ToList())
                        {
                            if (availableSource.Name == source)
                            {
                                // SelectionChanged is detached while SelectedItem is set,
                                // otherwise the handler would open the source with AddSource as
                                // well as AddSource2 below.
                                _servicePanel.availableSourcesCombo.SelectionChanged -= availableSourcesCombo_SelectionChanged;
                                _servicePanel.availableSourcesCombo.SelectedItem = availableSource;
                                var videoSourceToOpen = _servicePanel.availableSourcesCombo.SelectedItem as IVideoSource;
                                AddSource2(videoSourceToOpen);
                                // Reattached right after so the panel's selection works normally
                                // again.
                                _servicePanel.availableSourcesCombo.SelectionChanged += availableSourcesCombo_SelectionChanged;

                                break;
                            }

                        }
                    }

                }), System.Windows.Threading.DispatcherPriority.Normal, null);
            }
            catch (Exception exp)
            {
                _logger.Debug(exp.ToString());
            }

            
        }

        /// <returns>
        /// A list of available video sources
        /// </returns>
        public override List<string> VideoSourcesAvailable()
        {
            var sources = new List<string>();
            foreach (IVideoSource vSource in _registeredSources.ToList())
            {
                sources.Add(vSource.Name);
            }
            return sources;
        }

        /// <returns>
        /// String Name of the Main Video Source
        /// </returns>
        public override string MainVideoSource()
        {
            string source = string.Empty;
            //get a handle on the UI
            var uiService = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;

            foreach (var ws in uiService.WorkSpaceManagerControl.WorkSpaceManager.ActiveWorkSpaces)
            {
                if (ws == uiService.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace)
                {
                    source = ws.Source.Name;
                }
            }
            return source;
        }

        /// <returns>
        /// A list of PIP video sources
        /// </returns>
        public override List<string> PIPSources()
        {
            var pipSources = new List<string>();
            //get a handle on the UI
            var uiService = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
            
            foreach (var ws in uiService.WorkSpaceManagerControl.WorkSpaceManager.ActiveWorkSpaces)
            {
                if (ws != uiService.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace)
                {
                    pipSources.Add(ws.Source.Name);
                }
            }
            return pipSources;
        }

        /// <returns>
        /// A list of unused video sources
        /// </returns>
        public override List<string> UnusedVideoSources()
        {
            var sources = new List<string>();
            foreach (var source in _availableSources.ToList())
            {
                sources.Add(source.Name);
            }
            return sources;
        }

        /// <summary>
        /// Change Main Source to given name
        /// </summary>
        /// <param name="name"></param>
        /// <remarks>
        /// If Video source already exists in main or pip areas, it will not add to the main source, instead
        /// it will switch the current main to pip and the named source to main.
        /// </remarks>
        public override void ChangeMainVideoSource(string name)
        {
            _logger.Debug("Changing to : " + name);
            // Nothing changes when the named source is already main.
            if (name == MainVideoSource())
                return;
            var pipsources = new List<string>();
            pipsources = PIPSources();
            if (pipsources.Contains(name))
            {
                pipsources.Remove(name);
                // Read before SetMainVideoSource queues its work, so this still returns the old
                // main's name.
                pipsources.Add(MainVideoSource());
            }
            // Queued first, so its clearing and main open run before the PIP opens queued by the
            // loop below.
            SetMainVideoSource(name);
            foreach (var source in pipsources)
            {
                AddVideoSource(source);
            }
            
        }
        
        /// <summary>
        /// Needs _scraper set; ScraperDefined reports whether it is, and it is null before the
        /// services-loaded or modules-loaded handler creates it and after shutdown.
        /// </summary>
        public override void SetScraperOutputSize(int width, int height)
        {
            _scraper.SetOutputSize(width, height);
            _logger.Debug("SetScraperOutputSize: Size set into scraper");
        }

        /// <summary>
        /// Same requirement as SetScraperOutputSize: _scraper must not be null.
        /// </summary>
        public override void ResetScraperSize()
        {
            _scraper.Reset();
        }

        public override bool ScraperDefined()
        {
            // False before the scraper is created and after shutdown clears it.
            return _scraper != null;
        }

        #endregion

        #region IService Implementation

        #region Properties

        /// <summary>
        /// Service name; also the name used to ask the logging service for this service's logger.
        /// </summary>
        public string Name => "CapSure2.VideoSources";

        #endregion

        #region Methods

        /// <summary>
        /// Stores the core and subscribes to its lifecycle events; the handlers below do the real
        /// setup once other services and modules are loaded.
        /// </summary>
        public void Init(ICore core)
        {
            _core = core;
            _core.OnShutDown += _core_OnShutDown;
            _core.OnServicesLoaded += _core_OnServicesLoaded;
            _core.OnModulesLoaded += _core_OnModulesLoaded;
            _core.OnSaveSettings += _core_OnSaveSettings;
        }

        /// <summary>
        /// Restores the saved session, then makes sure the scraper exists. For a stored string
        /// "A\n\rB\n\r640 160 160 90 0", splitting gives ["A", "B", "640 160 160 90 0"]: an odd
        /// count of 3, so A opens as main and B opens as a PIP at the saved rectangle and z-index.
        /// </summary>
        private void _core_OnModulesLoaded(object sender, EventArgs e)
        {
            try
            {
                var settingsService = _core.ServiceManager.GetService("CapSure2.SettingsPersistence") as ISettingsPersistence;
                // Null when nothing was saved, in which case restoring is skipped but the scraper
                // is still set up.
                var sources = settingsService.GetDataRef<string>("CapSure2.VideoSources", VIDEO_SOURCES_SETTINGS_PERSISTENCE_KEY);

                if (sources != null)
                {
                    string[] splitSources;

                    try
                    {
                        splitSources = sources.Split(VIDEO_SOURCE_SEPARATOR.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    }
                    catch (ArgumentException exp)
                    {
                        if (_logger != null)
                        {
                            _logger.Error(exp.ToString());
                        }

                        return;
                    }

                    if (splitSources.Length > 0)
                    {
                        // An even count means no main name was saved, so the entries start with a PIP.
                        int firstPip = splitSources.Length % 2;
                        // A saved main name that is unknown or already open leaves mainSource
                        // null, and the PIP pairs are then read as usual.
                        var mainSource = firstPip == 1 ? FindUnusedVideoSourceByName(splitSources[0]) : null;
                        if (mainSource != null)
                        {
                            AddSource(mainSource);
                        }

                        // Pairs are read as a name followed by its coordinates; a trailing name
                        // with no coordinate entry would make the index i + 1 fall outside the
                        // array and end restoring through the outer catch.
                        for (int i = firstPip; i < splitSources.Length; i += 2)
                        {
                            var sourceName = splitSources[i];
                            var rectArray = splitSources[i + 1].Split(VIDEO_SOURCE_COORDINATE_SEPARATOR.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                            var rect = new Rect(0, 0, 0, 0);
                            var zIndex = 0;

                            // A missing or non-numeric coordinate is logged and leaves the
                            // remaining values at 0, so the source still opens.
                            try
                            {
                                rect.X = Convert.ToDouble(rectArray[0]);
                                rect.Y = Convert.ToDouble(rectArray[1]);
                                rect.Width = Convert.ToDouble(rectArray[2]);
                                rect.Height = Convert.ToDouble(rectArray[3]);
                                zIndex = Convert.ToInt32(rectArray[4]);
                            }
                            catch (Exception exp)
                            {
                                if (_logger != null)
                                {
                                    _logger.Error(exp.ToString());
                                }
                            }
                         
                            var pipSource = this.FindUnusedVideoSourceByName(sourceName);
                            if (pipSource != null)
                            {
                                // With no main restored, the first PIP opened fills the empty main
                                // workspace; the saved rectangle is not applied on this path.
                                if (mainSource == null)
                                {
                                    AddSource(pipSource);
                                }
                                else
                                {
                                    AddSource(pipSource);
                                    // Last() is the decorator AddSource just added, so the saved
                                    // rectangle and z-index replace the fixed starting position.
                                    var pipContent = _currentVideoSourceDecorators.Last().PipContent as IPictureInPictureContent;
                                    var pipService = _core.ServiceManager.GetService("CapSure2.PictureInPicture") as IPictureInPicture;
                                    pipService.SetWindowRect(pipContent, rect);
                                    pipService.SetZIndex(pipContent, zIndex);
                                }
                            }
                        }
                    }
                }

                _logger?.Debug("Setting up the screen scraper.");

                var ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
                if (ui != null)
                {
                    // Usually already created in _core_OnServicesLoaded; this covers the case
                    // where it was not.
                    if (_scraper == null)
                    {
                        _logger?.Debug($"Instantiating the screen scraper to {(string.IsNullOrEmpty(ui.MasterWindow.Title) ? " missing window" : ui.MasterWindow.Title)}");
                        // The scraper is created with the main window's title and the logger and
                        // started right away.
                        _scraper = new ScreenScraper(ui.MasterWindow.Title, _logger);
                        _logger?.Debug("Scraper has " + (_scraper == null ? "not been " : "been instantiated."));
                        _scraper.Start();
                    }
                }
            }
            catch (Exception exp)
            {
                if (_logger != null)
                {
                    _logger.Error(exp.ToString());
                }
            }
        }

        /// <summary>
        /// Fetches the logger, parents the source panel to the main window, follows main workspace
        /// changes and starts the scraper. Runs before _core_OnModulesLoaded, where the logger is
        /// first needed.
        /// </summary>
        private void _core_OnServicesLoaded(object sender, EventArgs e)
        {
            var loggingService = _core.ServiceManager.GetServiceType<ILoggerManagerService>("CapSure2.Logging");
            if (loggingService != null)
            {
                _logger = loggingService.GetLogger(Name);
            }

            var uiService = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
            if (uiService != null)
            {
                // Setting Owner keeps the panel tied to the main window.
                _servicePanel.Owner = uiService.MasterWindow;
                uiService.WorkSpaceManagerControl.WorkSpaceManager.WorkSpaceChanged += WorkSpaceManager_WorkSpaceChanged;
                
                if (_scraper == null)
                {
                    _scraper = new ScreenScraper(uiService.MasterWindow.Title, _logger);
                    _scraper.Start();
                }
            }
        }

        #endregion

        #region Event Handlers

        #region Application

        /// <summary>
        /// Keeps the property pages in step with a change of main workspace: the new main's page
        /// moves to the top and its hide and switch buttons are hidden, while the old main's
        /// buttons are shown again. Either decorator is null when its workspace does not hold an
        /// open source's video control.
        /// </summary>
        private void WorkSpaceManager_WorkSpaceChanged(IWorkSpace oldWS, IWorkSpace newWS)
        {
            //check the click in case of older main source
            var source = _currentVideoSourceDecorators.FirstOrDefault(dec => dec.VideoControl == oldWS.PrimaryVideoLayer.Content);

            //check the click in case of new main source (happens when a pip has been clicked
            var pipSource = _currentVideoSourceDecorators.FirstOrDefault(dec => dec.VideoControl == newWS.PrimaryVideoLayer.Content);

            //move in group of buttons to the top if the clicked was a pip window(they should stay at the first top  position)
            if (pipSource != null)
            {
                var index = _currentPropPages.IndexOf(pipSource.PropertyPageHolder);
                // ObservableCollection.Move updates the bound list view in place.
                _currentPropPages.Move(index, 0);
                TogglePropertyPageButtonsVisibilityForMainSource(pipSource.PropertyPageHolder);
            }


            //hide the button since this source is no more a PIP
            if (source != null)
            {
                TogglePropertyPageButtonsVisibilityForMainSource(source.PropertyPageHolder);
            }
        }

        #endregion

        /// <summary>
        /// Clean up all connected sources.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _core_OnShutDown(object sender, EventArgs e)
        {
            // If we don't disconnect correctly, it will create memory leak.
            foreach (var source in _registeredSources)
            {
                source.Disconnect();
            }

            _registeredSources.Clear();

            // Stop is called with no null check, so _scraper is expected to exist by shutdown.
            _scraper.Stop();
            _scraper = null;
        }

        /// <summary>
        /// Save all connected sources
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _core_OnSaveSettings(object sender, EventArgs e)
        {
            try
            {
                if (_logger != null)
                    _logger.Debug("VideoSources: OnSaveSettings completed.");

                string sessionString = "";

                var ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
                // The main is the open decorator whose video control is in the main workspace;
                // every other decorator is saved as a PIP.
                var mainSource = _currentVideoSourceDecorators.FirstOrDefault(dec =>
                    dec.VideoControl == ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.PrimaryVideoLayer.Content);

                foreach (VideoSourceDecorator vsourcedecorator in _currentVideoSourceDecorators)
                {
                    if (vsourcedecorator == mainSource)
                    {
                        // Prepending keeps the main name first whatever its position in the list,
                        // which the odd-count rule on reload depends on.
                        sessionString = vsourcedecorator.Name + sessionString;
                    }
                    else
                    {
                        // With no main source the string begins with a separator, which the split
                        // on reload drops, leaving an even count.
                        sessionString += VIDEO_SOURCE_SEPARATOR;
                        sessionString += vsourcedecorator.Name;

                        var pipService = _core.ServiceManager.GetService("CapSure2.PictureInPicture") as IPictureInPicture;
                        var rect = pipService.GetWindowRect((IPictureInPictureContent)vsourcedecorator.PipContent);
                        var zIndex = pipService.GetZIndex((IPictureInPictureContent)vsourcedecorator.PipContent);
                        sessionString += VIDEO_SOURCE_SEPARATOR;
                        // Numbers are joined with the coordinate separator and read back with
                        // Convert on reload.
                        sessionString += rect.X + VIDEO_SOURCE_COORDINATE_SEPARATOR +
                            rect.Y + VIDEO_SOURCE_COORDINATE_SEPARATOR +
                            rect.Width + VIDEO_SOURCE_COORDINATE_SEPARATOR +
                            rect.Height + VIDEO_SOURCE_COORDINATE_SEPARATOR +
                            zIndex;
                    }
                }

                var settingsService = _core.ServiceManager.GetService("CapSure2.SettingsPersistence") as ISettingsPersistence;
                settingsService.SetDataRef<string>("CapSure2.VideoSources", VIDEO_SOURCES_SETTINGS_PERSISTENCE_KEY, sessionString);
                
                if (_logger != null)
                    _logger.Debug("VideoSources: OnSaveSettings completed.");
            }
            catch (Exception exp)
            {
                if (_logger != null)
                {
                    _logger.Error("Failed save video source settings:" + exp.ToString());
                }
            }

        }

        /// <summary>
        /// Save all connected sources and persist the settings immediately.
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                if (_logger != null)
                    _logger.Debug("VideoSources: OnSaveSettings completed.");

                string sessionString = "";

                var ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
                // Same main-source test as _core_OnSaveSettings.
                var mainSource = _currentVideoSourceDecorators.FirstOrDefault(dec =>
                    dec.VideoControl == ui.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.PrimaryVideoLayer.Content);

                foreach (VideoSourceDecorator vsourcedecorator in _currentVideoSourceDecorators)
                {
                    if (vsourcedecorator == mainSource)
                    {
                        // The main name goes first, as in _core_OnSaveSettings.
                        sessionString = vsourcedecorator.Name + sessionString;
                    }
                    else
                    {
                        // Each PIP adds its name and its coordinates, each preceded by the
                        // separator.
                        sessionString += VIDEO_SOURCE_SEPARATOR;
                        sessionString += vsourcedecorator.Name;

                        var pipService = _core.ServiceManager.GetService("CapSure2.PictureInPicture") as IPictureInPicture;
                        var rect = pipService.GetWindowRect((IPictureInPictureContent)vsourcedecorator.PipContent);
                        var zIndex = pipService.GetZIndex((IPictureInPictureContent)vsourcedecorator.PipContent);
                        sessionString += VIDEO_SOURCE_SEPARATOR;
                        // Five space-separated numbers: X, Y, width, height, z-index.
                        sessionString += rect.X + VIDEO_SOURCE_COORDINATE_SEPARATOR +
                            rect.Y + VIDEO_SOURCE_COORDINATE_SEPARATOR +
                            rect.Width + VIDEO_SOURCE_COORDINATE_SEPARATOR +
                            rect.Height + VIDEO_SOURCE_COORDINATE_SEPARATOR +
                            zIndex;
                    }
                }

                var settingsService = _core.ServiceManager.GetService("CapSure2.SettingsPersistence") as ISettingsPersistence;
                settingsService.SetDataRef<string>("CapSure2.VideoSources", VIDEO_SOURCES_SETTINGS_PERSISTENCE_KEY, sessionString);
                // This call is the only difference from _core_OnSaveSettings: it writes the stored
                // settings out straight away.
                settingsService.SaveSettings();

                if (_logger != null)
                    _logger.Debug("VideoSources: OnSaveSettings completed.");
            }
            catch (Exception exp)
            {
                if (_logger != null)
                {
                    _logger.Error("Failed save video source settings:" + exp.ToString());
                }
            }

        }

        /// <summary>
        /// Get the border color based on what the skin sets it at.
        /// </summary>
        private void GetBorderColor()
        {
            var convert = new BrushConverter();
            var ui = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
            if (ui.ActiveSkin.ActiveStyle == null)
            {
                mainWinBorder = Brushes.Gray;
                return;
            }
            var style = ui.ActiveSkin.ActiveStyle.Name;
            switch (style)
            {
                case "Style1":
                    mainWinBorder = (Brush)convert.ConvertFromString("#FF656565");
                    break;
                case "Style2":
                    mainWinBorder = (Brush)convert.ConvertFromString("#FF0B4281");
                    break;
                case "Style3":
                    mainWinBorder = (Brush)convert.ConvertFromString("#FF567DB0");
                    break;
                case "Style4":
                    mainWinBorder = (Brush)convert.ConvertFromString("#FF5C0631");
                    break;
                case "Style5":
                    mainWinBorder = (Brush)convert.ConvertFromString("#FF223A04");
                    break;
                default:
                    mainWinBorder = (Brush)convert.ConvertFromString("#FF656565");
                    break;
            }



        }
        #endregion

        #endregion
    }
}
