/*
 * MEF-exported service that keeps a PictureInPictureControl for each shown workspace content on
 * the user interface's secondary source canvas. Init stores the core and subscribes to its events;
 * once services load, it watches the workspace manager's collection. Added non-empty workspaces
 * get a state handler and a window unless minimized, and removed workspaces lose theirs.
 * Maximizing adds a window and may restore a saved rectangle, while minimizing removes it. The
 * public methods look up a window by content reference and change its position, size, visibility
 * or z-order, ignoring unknown content or returning defaults.
 */
using System.ComponentModel.Composition;
using CapSure2.Core;
using System;
using CapSure2.Core.UserInterface;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using CapSure2.Core.UserInterface.WorkSpace;
using System.Collections.Specialized;
using CapSure2.Core.PictureInPicture;


namespace CapSure2.PictureInPicture
{
    [Export(typeof(IService))]
    public class PictureInPictureService : IService, IModuleBase, IPictureInPicture
    {
        /// <summary>
        /// Static, so every instance shares the core from the most recent Init; all user-interface
        /// lookups go through it.
        /// </summary>
        private static ICore m_core;

        public static ICore Core
        {
            get { return m_core; }
        }

        #region IService

        public string Name
        {
            // Key under which the control's close button looks up this service.
            get { return "CapSure2.PictureInPicture"; }
        }

        public void Init(ICore core)
        {
            m_core = core;

            m_core.OnServicesLoaded += new EventHandler(_core_OnServicesLoaded);
            m_core.OnModulesLoaded += new EventHandler(_core_OnModulesLoaded);
            m_core.OnShutDown += new EventHandler(_core_OnShutDown);
        }

        private void _core_OnShutDown(object sender, EventArgs e)
        {
        }

        private void _core_OnModulesLoaded(object sender, EventArgs e)
        {
        }

        private void _core_OnServicesLoaded(object sender, EventArgs e)
        {
            IUserInterface ui = m_core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;

            // Subscribed only after all services have loaded, because the user interface service
            // must exist by then.
            ui.WorkSpaceManagerControl.WorkSpaceManager.CollectionChanged += new NotifyCollectionChangedEventHandler(WorkSpaceManager_CollectionChanged);
        }
        #endregion

        void WorkSpaceManager_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (IWorkSpace activeWorkspace in e.NewItems)
                {
                    // Empty workspaces are skipped entirely and get no state handler, so their
                    // later state changes never create a window.
                    if (activeWorkspace.IsEmpty())
                    {
                        continue;
                    }

                    activeWorkspace.StateChanged += new WorkSpaceStateChanged(obj_StateChanged);

                    if (activeWorkspace.State != WorkSpaceState.Minimized)
                    {
                        Add(activeWorkspace.PipContent);
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach (IWorkSpace workingWorkspace in e.OldItems)
                {
                    // Remove does nothing for content that has no window.
                    Remove(workingWorkspace.PipContent);
                }
            }
        }

        /// <summary>
        /// Set elsewhere; when a workspace whose content equals PreviousMainWindow is maximized,
        /// its window gets PreviousPIPRect.
        /// </summary>
        public Rect PreviousPIPRect { get; set; }
        public IPictureInPictureContent PreviousMainWindow { get; set; }

        void obj_StateChanged(IWorkSpace ws, WorkSpaceState st)
        {
            switch (st)
            {
                case WorkSpaceState.Maximized:
                    IUserInterface ui = m_core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;

                    // Only workspaces still in the active set get a window when maximized.
                    if (ui.WorkSpaceManagerControl.WorkSpaceManager.ActiveWorkSpaces.Contains(ws) == true)
                    {
                        // Add does not check for an existing window, so content that already has
                        // one gets a second; lookups then return the first.
                        Add(ws.PipContent);
                        
                        if (ws.PipContent == PreviousMainWindow)
                        {
                            // Runs before the new window loads, so SetInitialSize's width is still
                            // applied on Loaded.
                            SetWindowRect(ws.PipContent, PreviousPIPRect);
                        }
                    }

                    break;
                case WorkSpaceState.Minimized:
                    Remove(ws.PipContent);
                    break;
            }
        }

        /// <summary>
        /// Windows in insertion order; FindControlBasedOnContent returns the first match.
        /// </summary>
        List<PictureInPictureControl> m_pipControls = new List<PictureInPictureControl>();
        
        #region Communication
        public void Add(IPictureInPictureContent pipContent)
        {
            IUserInterface ui = m_core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
            Canvas pipCanvas = ui.WorkSpaceManagerControl.SecondarySourceCanvas;

            PictureInPictureControl pip = new PictureInPictureControl(m_core, pipCanvas, pipContent);

            m_pipControls.Add(pip);

            // Each new window starts at (10, 10) on the secondary canvas; its size is set when it
            // loads.
            pipCanvas.Children.Add(pip);

            Canvas.SetTop(pip, 10.0);
            Canvas.SetLeft(pip, 10.0);
        }


        private PictureInPictureControl FindControlBasedOnContent(IPictureInPictureContent pipContent)
        {
            int pipControlIndex = -1;

            for(int i = 0; i < m_pipControls.Count; i ++)
            {
                // The comparison on interface references is reference equality, so only the same
                // content object matches.
                if (pipContent == m_pipControls[i].PIPContent)
                {
                    pipControlIndex = i;
                    break;
                }
            }

            if (pipControlIndex != -1)
            {
                return m_pipControls[pipControlIndex];
            }

            return null;
        }

        public void Remove(IPictureInPictureContent pipContent)
        {
            PictureInPictureControl pip = FindControlBasedOnContent(pipContent);

            if (pip != null)
            {
                IUserInterface ui = m_core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
                Canvas pipCanvas = ui.WorkSpaceManagerControl.SecondarySourceCanvas;

                pipCanvas.Children.Remove(pip);

                // Clearing Content after removing the window from the canvas detaches its visual
                // tree.
                pip.Content = null;

                m_pipControls.Remove(pip);
            }
        }

        public void SwitchContent(IPictureInPictureContent oldContent, UIElement newContent)
        {
            PictureInPictureControl pip = FindControlBasedOnContent(oldContent);

            if (pip != null)
            {
                pip.ChangeContent(newContent);
            }
        }

        public void ToggleVisibility(IPictureInPictureContent pipContent)
        {
            PictureInPictureControl pip = FindControlBasedOnContent(pipContent);

            if (pip != null)
            {
                // Only Hidden and Visible swap; a Collapsed window is left as it is.
                switch (pip.Visibility)
                {
                    case Visibility.Hidden:
                        pip.Visibility = Visibility.Visible;
                        break;
                    case Visibility.Visible:
                        pip.Visibility = Visibility.Hidden;
                        break;
                }
            }
        }

        public Rect GetWindowRect(IPictureInPictureContent pipContent)
        {
            PictureInPictureControl pip = FindControlBasedOnContent(pipContent);

            // Unknown content yields an empty rectangle; a window not yet laid out reports zero
            // width and height.
            Rect rect = new Rect(0, 0, 0, 0);

            if (pip != null)
            {
                double x = Canvas.GetLeft(pip);
                double y = Canvas.GetTop(pip);
                double w = pip.ActualWidth;
                double h = pip.ActualHeight;

                rect.X = x;
                rect.Y = y;
                rect.Width = w;
                rect.Height = h;
            }

            return rect;
        }

        public void SetWindowRect(IPictureInPictureContent pipContent, Rect windowRect)
        {
            PictureInPictureControl pip = FindControlBasedOnContent(pipContent);

            if (pip != null)
            {
                Canvas.SetLeft(pip, windowRect.X);
                Canvas.SetTop(pip, windowRect.Y);
                // The size only matters before the window loads; for a loaded window only its
                // position changes.
                pip.SetInitialSize(windowRect.Width, windowRect.Height);
            }
        }

        public int GetZIndex(IPictureInPictureContent pipContent)
        {
            PictureInPictureControl pip = FindControlBasedOnContent(pipContent);

            if (pip != null)
            {
                return Canvas.GetZIndex(pip);
            }

            // Zero is also the default ZIndex, so callers cannot tell a missing window from one at
            // zero.
            return 0;
        }

        public void SetZIndex(IPictureInPictureContent pipContent, int zIndex)
        {
            PictureInPictureControl pip = FindControlBasedOnContent(pipContent);

            if (pip != null)
            {
                Canvas.SetZIndex(pip, zIndex);
            }            
        }
        #endregion
    }
}
