/*
 * WPF dependency object pairing bindable visible and internal name strings, each defaulting to
 * empty, with a static table of supported languages set up by the static constructor.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace CapSure2.Core.UserInterface.Skin
{
    public class WindowLanguageTemplate : DependencyObject
    {
        public static readonly DependencyProperty VisibleNameProperty = DependencyProperty.Register("VisibleName", typeof(String), typeof(WindowLanguageTemplate), new UIPropertyMetadata(""));
        public static readonly DependencyProperty InternalNameProperty = DependencyProperty.Register("InternalName", typeof(String), typeof(WindowLanguageTemplate), new UIPropertyMetadata(""));

        [Bindable(true)]
        public String VisibleName
        {
            get { return (String)GetValue(VisibleNameProperty); }
            set { SetValue(VisibleNameProperty, value); }
        }

        [Bindable(true)]
        public String InternalName
        {
            get { return (String)GetValue(InternalNameProperty); }
            set { SetValue(InternalNameProperty, value); }
        }

        /// <summary>
        /// The runtime runs this once before the type is first used, so SupportedLanguages is
        /// filled by then.
        /// </summary>
        static WindowLanguageTemplate()
        {
            // Rows hold a culture code in column 0 and its display name in column 1, e.g.
            // languages[2, 0] is pt-BR.
            string[,] languages = new string[4, 2] { { "en-US", "English" }, { "fr-FR", "French" }, { "pt-BR", "Portuguese" }, { "es-MX", "Spanish" } };
            SupportedLanguages = languages;
        }

        public static string[,] SupportedLanguages;

    }
}
