/*
 * WPF dependency object holding one bindable Name string in the dependency-property system, so
 * XAML can bind or style it.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace CapSure2.Core.UserInterface.Panel
{
    public class HeaderName : DependencyObject
    {
        /// <summary>
        /// Default metadata makes an unset Name read as an empty string, not null.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register(
            "Name",
            typeof(String),
            typeof(HeaderName),
            new UIPropertyMetadata("")
        );

        #region Dependency Props

        [Bindable(true)]
        public String Name
        {
            get { return (String)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        #endregion
    }
}
