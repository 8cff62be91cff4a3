/*
 * Factory that wraps each module item it is given in a GuiItemDecorator; its Name property returns
 * null.
 */
using CapSure2.Core.Session.Modules;
using CapSure2.Core;
namespace CapSure2.GUIItemDecorator
{
    public class GuiItemDecoratorFactory : ISessionItemDecoratorFactory
    {
        #region ISessionItemDecoratorFactory Members

        public string Name
        {
            get { return null; }
        }

        public ModuleItem CreateItem(ModuleItem item)
        {
            return new GuiItemDecorator(item);
        }

        #endregion
    }
}
