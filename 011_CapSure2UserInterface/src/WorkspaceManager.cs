/*
 * Tracks the list of active workspaces and which one is main. MainWorkSpace is stored as a WPF
 * dependency property so XAML can bind to it. Setting it runs a callback that deactivates the old
 * workspace, activates the new one, adds the new one to the list unless it is the empty default,
 * raises WorkSpaceChanged and invalidates the new workspace's layout. All of that happens only
 * while a WorkSpaceChanged handler is subscribed. Deleting the main workspace promotes the first
 * remaining one, or the default when none is left.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using CapSure2.Core.UserInterface;
using CapSure2.Core.UserInterface.WorkSpace;

namespace CapSure2.UserInterface
{
    public class WorkSpaceManager : DependencyObject, IWorkSpaceManager
    {
        #region DependencyProperties

        /// <summary>
        /// The coerce callback returns the value unchanged. WPF invokes the changed callback only
        /// when the effective value actually differs.
        /// </summary>
        public static readonly DependencyProperty MainWorkSpaceProperty =
            DependencyProperty.Register("MainWorkSpace", typeof(IWorkSpace), typeof(WorkSpaceManager),
            new UIPropertyMetadata(null,
                new PropertyChangedCallback(MainWorkSpace_PropertyChangedCallback),
                new CoerceValueCallback(MainWorkSpace_CoerceValueCallback)));

        #endregion

        #region Private Vars

        private readonly ObservableCollection<IWorkSpace> workSpaces = new ObservableCollection<IWorkSpace>();

        #endregion

        #region Constructors

        public WorkSpaceManager()
        {
            // No WorkSpaceChanged handler exists yet at this point, so the startup workspace is
            // stored without being activated or added to the list.
            MainWorkSpace = WorkSpace.StartupWorkSpace;
        }

        #endregion

        #region Methods

        #region IWorkSpaceManager Members

        public IList<IWorkSpace> ActiveWorkSpaces
        {
            get { return workSpaces; }
        }

        /// <summary>
        /// The new workspace is not added to the list; it joins the list when it is made main.
        /// </summary>
        public IWorkSpace CreateWorkSpace()
        {
            return new WorkSpace();
        }

        /// <summary>
        /// Example: with the list [A, B] and A as main, deleting A leaves [B] with B as main.
        /// Deleting B then selects the default workspace, which IsEmpty keeps out of the list.
        /// </summary>
        public void DeleteWorkSpace(IWorkSpace ws)
        {
            if (workSpaces.Contains(ws))
                workSpaces.Remove(ws);

            if (ws == MainWorkSpace)
            {
                if (ActiveWorkSpaces.Count > 0)
                    MainWorkSpace = ActiveWorkSpaces[0];
                else
                    MainWorkSpace = WorkSpace.DefaultWorkSpace;
            }
        }

        public IWorkSpace FindWorkSpaceByContent(UIElement content)
        {
            // Compares content by reference and returns null when no active workspace holds that
            // element.
            return ActiveWorkSpaces.FirstOrDefault(ws => ws.PrimaryVideoLayer.Content == content);
        }

        public void SwitchMainWorkSpace(IWorkSpace secondaryWs)
        {
            MainWorkSpace = secondaryWs;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { workSpaces.CollectionChanged += value; }
            remove { workSpaces.CollectionChanged -= value; }
        }

        public IWorkSpace MainWorkSpace
        {
            get { return (IWorkSpace)GetValue(MainWorkSpaceProperty); }
            set { SetValue(MainWorkSpaceProperty, value); }
        }

        /// <summary>
        /// Everything is skipped while no WorkSpaceChanged handler is attached, so switches made
        /// before subscription change neither State nor the list. The new value is cast to the
        /// concrete WorkSpace for the invalidation calls.
        /// </summary>
        private static void MainWorkSpace_PropertyChangedCallback(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            if ((depObj as WorkSpaceManager)._workSpaceChanged != null)
            {
                if (e.OldValue != null && e.OldValue is IWorkSpace)
                    (e.OldValue as IWorkSpace).State = WorkSpaceState.Deactivated;

                if (e.NewValue != null && e.NewValue is IWorkSpace)
                    (e.NewValue as IWorkSpace).State = WorkSpaceState.Activated;

                if (!(depObj as WorkSpaceManager).ActiveWorkSpaces.Contains(e.NewValue as IWorkSpace) && !(e.NewValue as IWorkSpace).IsEmpty())
                    (depObj as WorkSpaceManager).ActiveWorkSpaces.Add(e.NewValue as IWorkSpace);

                (depObj as WorkSpaceManager)._workSpaceChanged(e.OldValue as IWorkSpace, e.NewValue as IWorkSpace);


                (e.NewValue as WorkSpace).InvalidateArrange();
                (e.NewValue as WorkSpace).InvalidateMeasure();
                (e.NewValue as WorkSpace).InvalidateVisual();
            }
        }

        private static object MainWorkSpace_CoerceValueCallback(DependencyObject depObj, object obj)
        {
            return obj;
        }

        private WorkSpaceChangedEventHandler _workSpaceChanged;
        public event WorkSpaceChangedEventHandler WorkSpaceChanged
        {
            add { _workSpaceChanged = (WorkSpaceChangedEventHandler)WorkSpaceChangedEventHandler.Combine(_workSpaceChanged, value); }
            remove { _workSpaceChanged = (WorkSpaceChangedEventHandler)WorkSpaceChangedEventHandler.Remove(_workSpaceChanged, value); }
        }

        /// <summary>
        /// Returns the DependencyObject's dispatcher, which is bound to the thread that created
        /// this manager, so callers can marshal work onto that thread.
        /// </summary>
        Dispatcher IWorkSpaceManager.Dispatcher
        {
            get { return Dispatcher; }
        }

        #endregion

        #endregion
    }
}
