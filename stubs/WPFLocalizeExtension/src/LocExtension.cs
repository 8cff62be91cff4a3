// Stand-in for WPFLocalizeExtension.Extensions.LocExtension (WPFLocalizeExtension is not served by
// any registry here): the {lex:Loc Assembly:Dictionary:Key} markup extension and its code-side lookup.
// Values are resolved once, in the culture LocalizeDictionary holds at that moment.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Providers;

namespace WPFLocalizeExtension.Extensions
{
    [MarkupExtensionReturnType(typeof(object))]
    public class LocExtension : MarkupExtension
    {
        public LocExtension()
        {
        }

        public LocExtension(string key)
        {
            Key = key;
        }

        /// <summary>"Assembly:Dictionary:Key".</summary>
        [ConstructorArgument("key")]
        public string Key { get; set; }

        /// <summary>False, and value left default, when the key does not resolve to a T.</summary>
        public bool ResolveLocalizedValue<T>(out T value)
        {
            value = default(T);
            object obj = ResxLocalizationProvider.GetLocalizedObject(Key, LocalizeDictionary.Instance.Culture);
            if (obj is T)
            {
                value = (T)obj;
                return true;
            }
            return false;
        }

        /// <summary>As above, in the given culture (009 matches captions in every supported language).</summary>
        public bool ResolveLocalizedValue<T>(out T value, CultureInfo culture)
        {
            value = default(T);
            object obj = ResxLocalizationProvider.GetLocalizedObject(Key, culture);
            if (obj is T)
            {
                value = (T)obj;
                return true;
            }
            return false;
        }

        /// <summary>Sets the localized value (the key when unresolved) on the target's property.</summary>
        public bool SetBinding(DependencyObject targetObject, object targetProperty)
        {
            DependencyProperty dp = targetProperty as DependencyProperty;
            if (targetObject == null || dp == null)
                return false;
            targetObject.SetValue(dp, Resolve());
            return true;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Resolve();
        }

        private object Resolve()
        {
            return ResxLocalizationProvider.GetLocalizedObject(Key, LocalizeDictionary.Instance.Culture) ?? Key;
        }
    }
}
