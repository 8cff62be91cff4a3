/*
 * A module exported to MEF as an IModule that gives each non-empty workspace a WorkSpaceRuler,
 * registered as its IRuler. Init stores the core and fetches the logger that the ruler classes
 * write errors to. It then subscribes to workspace additions and covers the workspaces already
 * active.
 */
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using CapSure2.Core;
using CapSure2.Core.Log;
using CapSure2.Core.UserInterface;
using CapSure2.Core.UserInterface.WorkSpace;
using CapSure2.Ruler.Model;
using CapSure2.Core.Ruler;

namespace CapSure2.Ruler
{
    [Export(typeof(IModule))]
    public class RulerModule : IModule, IModuleBase
    {
        /// <summary>
        /// Static so ruler classes can log without a module reference. It stays null until Init
        /// runs, which is why callers check it.
        /// </summary>
        public static ILogger C2Logger { get; private set; }

        public ICore Core { get; private set; }

        public RulerModule()
        {
        }

        #region IModule Members

        public string Name
        {
            get { return "CapsSure2.Ruler"; }
        }

        public void Init(ICore core)
        {
            this.Core = core;
            core.OnModulesLoaded += new System.EventHandler(core_OnModulesLoaded);
            ILoggerManagerService logSev = core.ServiceManager.GetService("CapSure2.Logging") as ILoggerManagerService;
            C2Logger = logSev.GetLogger(this.Name);

            IUserInterface ui = core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
            // Subscribes before walking the current workspaces, so later additions are picked up
            // by WorkSpaceManager_CollectionChanged.
            ui.WorkSpaceManagerControl.WorkSpaceManager.CollectionChanged += new NotifyCollectionChangedEventHandler(WorkSpaceManager_CollectionChanged);

            foreach (IWorkSpace space in ui.WorkSpaceManagerControl.WorkSpaceManager.ActiveWorkSpaces)
            {
                if (!space.IsEmpty())
                {
                    WorkSpaceRuler ruler = new WorkSpaceRuler();
                    ruler.BindRuler(space, this.Core);
                    space.RegisterInterface<IRuler>(ruler);
                }
            }
        }
        #endregion

        void core_OnModulesLoaded(object sender, System.EventArgs e)
        {
        }

        void WorkSpaceManager_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only added items are handled: NewItems is null for removals and resets, and empty
            // workspaces are skipped as in Init.
            if (e.NewItems != null)
            {
                foreach (IWorkSpace space in e.NewItems)
                {
                    if (!space.IsEmpty())
                    {
                        WorkSpaceRuler ruler = new WorkSpaceRuler();
                        ruler.BindRuler(space, this.Core);
                        space.RegisterInterface<IRuler>(ruler);
                    }
                }
            }
        }
    }
}
