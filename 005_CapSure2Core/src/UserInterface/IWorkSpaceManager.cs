namespace CapSure2.Core.UserInterface
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Threading;
    using CapSure2.Core.UserInterface.WorkSpace;

    /// <summary>
    /// A delegate method that passes notification when the Workspace is changed
    /// <param name="oldWS">Previous Main Workspace</param>
    /// <param name="newWS">New Main Workspace</param>
    /// </summary>
    public delegate void WorkSpaceChangedEventHandler(IWorkSpace oldWS, IWorkSpace newWS);

    /// <summary>
    /// Coordinates the workspaces shown in the window. One workspace is the main view and the
    /// others are secondary. The main workspace changes by setting MainWorkSpace or by calling
    /// SwitchMainWorkSpace. CollectionChanged covers only creation and deletion, while
    /// WorkSpaceChanged covers a change of main workspace.
    /// </summary>
    public interface IWorkSpaceManager
    {
        /// <summary>
        /// Return the list of Active Workspaces
        /// </summary>
        IList<IWorkSpace> ActiveWorkSpaces { get; }

        /// <summary>
        /// The WorkSpaceManager allows to create a new workSpace which 
        /// will be proposed in the worksplace wizard (selected by NotificationWorkspaceManager)
        /// </summary>
        /// <returns>A new workspace</returns>
        IWorkSpace CreateWorkSpace();

        /// <summary>
        /// Delete Workspace <ws>
        /// </summary>
        /// <param name="ws"> The Work space to delete</param>
        void DeleteWorkSpace(IWorkSpace ws);

        /// <summary>
        /// Returns the Workspace containing the specified content
        /// </summary>
        /// <param name="content">Workspace Content (will be located using it's root viewbox</param>
        /// <returns>The WorkSpace found</returns>
        IWorkSpace FindWorkSpaceByContent(UIElement content);

        /// <summary>
        /// The Dispatcher of the wpf window
        /// </summary>
        Dispatcher Dispatcher {get;}

        /// <summary>
        /// Access the main active workspace
        /// </summary>
        IWorkSpace MainWorkSpace {get;
                                  // Handlers of WorkSpaceChanged receive both the old and the new
                                  // main workspace. The old one may be null before any main
                                  // workspace exists. Because the members use WPF elements,
                                  // callers off the UI thread should go through Dispatcher.
                                  set;}

        /// <summary>
        /// Subscribe here to be notified when workspaces are changed = created or deleted
        /// </summary>
        event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Subscribe here to know when a new main workspace was choosen
        /// </summary>
        event WorkSpaceChangedEventHandler WorkSpaceChanged;

        /// <summary>
        /// Switch the main workspace with a secondary workspace (given)
        /// </summary>
        /// <param name="secondaryWs">A Primary Workspace</param>
        void SwitchMainWorkSpace(IWorkSpace secondaryWs);
    }   
}
