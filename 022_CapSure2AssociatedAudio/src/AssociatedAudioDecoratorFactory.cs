/*
 * Supplies the session's settings manager with the associated-audio decorator: Name resolves a
 * localized display string on each read, and CreateItem wraps the given item in a new
 * AssociatedAudioDecorator.
 */
using CapSure2.Core.Session.Modules;

using WPFLocalizeExtension.Extensions;

namespace Capsure2.AssociatedAudio
{
    class AssociatedAudioDecoratorFactory : ISessionItemDecoratorFactory
    {
        public string Name
        {
            get 
            {
                string translation;
                LocExtension locExt = new LocExtension("CapSure2:Translations:Associated_Audio");
                locExt.ResolveLocalizedValue<string>(out translation);

                return translation; 
            }
        }

        public ModuleItem CreateItem(ModuleItem item)
        {
            return new AssociatedAudioDecorator(item);
        }
    }
}
