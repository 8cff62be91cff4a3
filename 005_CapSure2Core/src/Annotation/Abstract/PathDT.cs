/*
 * Base for annotation elements that draw through two WPF Path objects. DrawPath renders
 * ShapesGeomGroup with round line caps, and TextPath renders TextGeomGroup. Bind adds both paths
 * plus the extra elements to a panel's children, and Unbind removes them from the collection it is
 * given.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CapSure2.Core.Annotation.Abstract
{
    public abstract class PathDT : FrameworkElement
    {
        public Path DrawPath { get; private set; }
        public Path TextPath { get; private set; }

        public GeometryGroup ShapesGeomGroup { get; protected set; }
        public GeometryGroup TextGeomGroup { get; protected set; }

        protected List<UIElement> elements = new List<UIElement>();


        public PathDT()
        {
            DrawPath = new Path();
            TextPath = new Path();
            DrawPath.StrokeEndLineCap = PenLineCap.Round;
            DrawPath.StrokeStartLineCap = PenLineCap.Round;


            ShapesGeomGroup = new GeometryGroup();
            TextGeomGroup = new GeometryGroup();

            // Data is set only here, so a group assigned later through the protected setters is
            // not drawn unless Data is updated as well.
            DrawPath.Data = ShapesGeomGroup;
            TextPath.Data = TextGeomGroup;
        }

        // A contructor that is used to copy the parent to this object.
        // this object inherit all the references to the objects on the parent, as long 
        // as we wont destroy the parent.
        public PathDT(PathDT obj)
        {
            // The copy takes obj's paths and groups by reference. Its elements list starts empty,
            // and IsActive keeps its default.
            DrawPath = obj.DrawPath;
            SolidColorBrush tranSparentBrush = new SolidColorBrush(Colors.Transparent);
            Pen tranSparentPen = new Pen(tranSparentBrush, 30);
            DrawPath.Data.GetRenderBounds(tranSparentPen, 50, ToleranceType.Absolute);

            TextPath = obj.TextPath;
            TextGeomGroup = obj.TextGeomGroup;
            ShapesGeomGroup = obj.ShapesGeomGroup;

            // Detaches the shared paths as logical children of obj.
            obj.RemoveLogicalChild(DrawPath);
            obj.RemoveLogicalChild(TextPath);
        }

        [System.ComponentModel.Bindable(true)]
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(PathDT), new UIPropertyMetadata(false));

        /// <summary>
        /// A UIElement can have only one parent, so binding to a second collection without calling
        /// Unbind first makes Add throw.
        /// </summary>
        public void Bind(UIElementCollection children)
        {
            children.Add(this.DrawPath);
            children.Add(this.TextPath);
            foreach (UIElement item in elements)
            {
                children.Add(item);
            }
        }

        public void Unbind(UIElementCollection children)
        {
            children.Remove(DrawPath);
            children.Remove(TextPath);
            foreach (UIElement item in elements)
            {
                children.Remove(item);
            }
        }
    }
}
