using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SellaLin
{
    /// <summary>
    /// Here to make visible the attached hashed property
    /// </summary>
    class PropertyExtensions
    {
        /// <summary>
        /// property indicating the IsHashed
        /// </summary>
        public static readonly DependencyProperty IsHashedProperty = DependencyProperty.RegisterAttached("IsHashed", typeof(bool), typeof(PropertyExtensions), new PropertyMetadata(false));

        /// <summary>
        /// Set IsHashed
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetIsHashed(UIElement element, Boolean value)
        {
            // Attached properties registered this way are only set and read through these static
            // accessors. The Set/Get name pair lets XAML resolve the property as
            // PropertyExtensions.IsHashed on any UIElement.
            element.SetValue(IsHashedProperty, value);
        }

        /// <summary>
        /// Get IsHashed
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Boolean GetIsHashed(UIElement element)
        {
            // The cast cannot fail, because registration fixes the type as bool and the default as
            // false. An element that was never set therefore reads false.
            return (Boolean)element.GetValue(IsHashedProperty);
        }

        /// <summary>
        /// property indicating the Color1
        /// </summary>
        public static readonly DependencyProperty Color1Property = DependencyProperty.RegisterAttached("Color1", typeof(Brush), typeof(PropertyExtensions), new PropertyMetadata(null));

        /// <summary>
        /// Set Color1
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetColor1(UIElement element, Brush value)
        {
            // Setting null puts the element back into the same unset-looking state as the default,
            // rather than clearing to a brush.
            element.SetValue(Color1Property, value);
        }

        /// <summary>
        /// Get Color1
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Brush GetColor1(UIElement element)
        {
            // All Brush properties default to null, so an unset colour reads null and callers or
            // templates must allow for that.
            return (Brush)element.GetValue(Color1Property);
        }

        /// <summary>
        /// property indicating the Color2
        /// </summary>
        public static readonly DependencyProperty Color2Property = DependencyProperty.RegisterAttached("Color2", typeof(Brush), typeof(PropertyExtensions), new PropertyMetadata(null));

        /// <summary>
        /// Set Color2
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetColor2(UIElement element, Brush value)
        {
            element.SetValue(Color2Property, value);
        }

        /// <summary>
        /// Get Color2
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Brush GetColor2(UIElement element)
        {
            return (Brush)element.GetValue(Color2Property);
        }

        /// <summary>
        /// property indicating the Color3
        /// </summary>
        public static readonly DependencyProperty Color3Property = DependencyProperty.RegisterAttached("Color3", typeof(Brush), typeof(PropertyExtensions), new PropertyMetadata(null));

        /// <summary>
        /// Set Color3
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetColor3(UIElement element, Brush value)
        {
            element.SetValue(Color3Property, value);
        }

        /// <summary>
        /// Get Color3
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Brush GetColor3(UIElement element)
        {
            return (Brush)element.GetValue(Color3Property);
        }

        /// <summary>
        /// property indicating the Color4
        /// </summary>
        public static readonly DependencyProperty Color4Property = DependencyProperty.RegisterAttached("Color4", typeof(Brush), typeof(PropertyExtensions), new PropertyMetadata(null));

        /// <summary>
        /// Set Color4
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetColor4(UIElement element, Brush value)
        {
            element.SetValue(Color4Property, value);
        }

        /// <summary>
        /// Get Color4
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Brush GetColor4(UIElement element)
        {
            return (Brush)element.GetValue(Color4Property);
        }

        /// <summary>
        /// property indicating the Color1Highlight
        /// </summary>
        public static readonly DependencyProperty Color1HighlightProperty = DependencyProperty.RegisterAttached("Color1Highlight", typeof(Brush), typeof(PropertyExtensions), new PropertyMetadata(null));

        /// <summary>
        /// Set Color1Highlight
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetColor1Highlight(UIElement element, Brush value)
        {
            // The highlight brushes are independent of Color1 and Color2. Setting one never
            // changes the other.
            element.SetValue(Color1HighlightProperty, value);
        }

        /// <summary>
        /// Get Color1Highlight
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Brush GetColor1Highlight(UIElement element)
        {
            return (Brush)element.GetValue(Color1HighlightProperty);
        }

        /// <summary>
        /// property indicating the Color2Highlight
        /// </summary>
        public static readonly DependencyProperty Color2HighlightProperty = DependencyProperty.RegisterAttached("Color2Highlight", typeof(Brush), typeof(PropertyExtensions), new PropertyMetadata(null));

        /// <summary>
        /// Set Color2Highlight
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetColor2Highlight(UIElement element, Brush value)
        {
            element.SetValue(Color2HighlightProperty, value);
        }

        /// <summary>
        /// Get Color2Highlight
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Brush GetColor2Highlight(UIElement element)
        {
            return (Brush)element.GetValue(Color2HighlightProperty);
        }

        /// <summary>
        /// property indicating the XAMLIcon
        /// </summary>
        public static readonly DependencyProperty XAMLIconProperty = DependencyProperty.RegisterAttached("XAMLIcon", typeof(Style), typeof(PropertyExtensions), new PropertyMetadata(null));

        /// <summary>
        /// Set XAMLIcon
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetXAMLIcon(UIElement element, Style value)
        {
            // This holds a Style, not a brush or geometry, so the value must be a Style instance.
            // Registration rejects other types with an exception.
            element.SetValue(XAMLIconProperty, value);
        }

        /// <summary>
        /// Get XAMLIcon
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Style GetXAMLIcon(UIElement element)
        {
            return (Style)element.GetValue(XAMLIconProperty);
        }

        /// <summary>
        /// property indicating the IconTransform
        /// </summary>
        public static readonly DependencyProperty IconTransformProperty = DependencyProperty.RegisterAttached("IconTransform", typeof(TransformGroup), typeof(PropertyExtensions), new PropertyMetadata(null));

        /// <summary>
        /// Set IconTransform
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetIconTransform(UIElement element, TransformGroup value)
        {
            // This is typed as TransformGroup, so a single Transform must be wrapped in a group
            // before it is assigned.
            element.SetValue(IconTransformProperty, value);
        }

        /// <summary>
        /// Get IconTransform
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static TransformGroup GetIconTransform(UIElement element)
        {
            return (TransformGroup)element.GetValue(IconTransformProperty);
        }
    }
}
