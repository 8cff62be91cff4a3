/*
 * Shows one picture-in-picture content as a floating, bordered window on a host canvas, with a
 * toolbar strip above the content. The constructor places the content and toolbar and binds all
 * four border brushes to the active skin through SkinConverter, so the frame switches brushes
 * while the mouse is over the control. On Loaded the window is sized from a requested width or 40%
 * of the canvas width, with height following the content's aspect ratio. Dragging the toolbar
 * moves the window inside the canvas, the resize thumb scales it, and every size change passes
 * through Resize, which clips to the canvas and restores the aspect ratio. Mouse enter and leave
 * slide the toolbar out and back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CapSure2.Core;
using CapSure2.Core.UserInterface;
using CapSure2.Core.UserInterface.WorkSpace;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Data;
using CapSure2.Core.PictureInPicture;

namespace CapSure2.PictureInPicture
{
    /// <summary>
    /// Interaction logic for PictureInPictureControl.xaml
    /// </summary>
    public partial class PictureInPictureControl : UserControl
    {
        private const int BORDER_THICKNESS = 0x2;
        /// <summary>
        /// With a 24-unit toolbar and 2-unit border, the hidden toolbar is pushed down by 24 - 2 =
        /// 22 units; the constructor and MouseLeave both use this offset.
        /// </summary>
        private const int TOOLBAR_HEIGHT = 0x18;
        private const double SECONDS_SHOW = 0.05;
        private const double SECONDS_HIDE = 0.05;

        /// <summary>
        /// Absolute floor on width that Resize applies, separate from the canvas-relative
        /// MINIMUM_SIZE that only the resize thumb uses.
        /// </summary>
        private const int MINIMUM_WIDTH = 50;
        /// <summary>
        /// Maximum size of the picture in picture window as a procentage of the canvas width
        /// </summary>
        private const double MAXIMUM_SIZE = 0.4;
        /// <summary>
        /// Default size of the picture in picture window as a procentage of the canvas width
        /// </summary>
        private const double DEFAULT_SIZE = 0.4;
        /// <summary>
        /// The minimum size of the picture in picture window as a procentage of the canvas width
        /// </summary>
        private const double MINIMUM_SIZE = 0.1;

        /// <summary>
        /// Mouse position in canvas coordinates at the previous toolbar event, so each move adds
        /// only the step since the last one.
        /// </summary>
        private Point m_lastPos = new Point();

        /// <summary>
        /// Host canvas; every position, clamp and size limit is measured in its coordinates and
        /// against its actual size.
        /// </summary>
        private Canvas m_canvas;

        /// <summary>
        /// Mouse position when the resize drag started; DragDelta measures the total offset from
        /// here, not a per-event change.
        /// </summary>
        private Point m_lastResizePos = new Point();
        /// <summary>
        /// Content width divided by height, set on Loaded and updated by ChangeContent; Resize uses
        /// it to derive one side from the other.
        /// </summary>
        private double m_imageAspectRatio = 0.0;
        /// <summary>
        /// Window size at drag start, rounded up; DragDelta adds the total mouse offset to these.
        /// </summary>
        private double m_widthBeforeResize;
        private double m_heightBeforeResize;

        private ICore m_core;

        /// <summary>
        /// Stays the same when ChangeContent swaps the displayed element, so the service keeps
        /// finding this control under the original content.
        /// </summary>
        private IPictureInPictureContent m_content;

        /// <summary>
        /// Zero means no requested width, and Loaded falls back to the default share of the canvas.
        /// </summary>
        private double m_desiredInitialWidth = 0.0;
        private double m_desiredInitialHeight = 0.0;

        /// <summary>
        /// Key by which PictureInPictureService finds this control among its windows.
        /// </summary>
        public IPictureInPictureContent PIPContent
        {
            get { return m_content; }
        }

        public PictureInPictureControl(ICore core, Canvas canvas, IPictureInPictureContent pipContent)
        {
            InitializeComponent();
            m_core = core;

            this.m_canvas = canvas;

            m_image.Content = pipContent.Content;

            m_content = pipContent;

            m_toolbar.Content = pipContent.Toolbar;

            // --------- SKIN
            IUserInterface ui = m_core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
            // Combines the skin's background brush, its window-bar brush and this control's
            // IsMouseOver flag; SkinConverter returns the window-bar brush while hovered and the
            // background otherwise.
            MultiBinding mult = new MultiBinding();
            Binding bind = new Binding();
            bind.Source = ui.ActiveSkin;
            bind.Path = new PropertyPath("ActiveStyle.Background");
            bind.Mode = BindingMode.OneWay;
            mult.Bindings.Add(bind);

            Binding bind2 = new Binding();
            bind2.Source = ui.ActiveSkin;
            bind2.Path = new PropertyPath("ActiveStyle.WindowBarBrush");
            bind2.Mode = BindingMode.OneWay;
            mult.Bindings.Add(bind2);

            Binding bind3 = new Binding();
            bind3.Source = this;
            bind3.Path = new PropertyPath(UserControl.IsMouseOverProperty);
            bind3.Mode = BindingMode.OneWay;
            mult.Bindings.Add(bind3);

            mult.Mode = BindingMode.OneWay;
            mult.Converter = new CapSure2.PictureInPicture.Converters.SkinConverter();

            // The same multi-binding drives the background and border brush of both borders, so
            // frame and fill change together.
            this.m_borderToolbar.SetBinding(Border.BackgroundProperty, mult);
            this.m_borderToolbar.SetBinding(Border.BorderBrushProperty, mult);
            this.m_borderImage.SetBinding(Border.BackgroundProperty, mult);
            this.m_borderImage.SetBinding(Border.BorderBrushProperty, mult);

            // The grid row and the toolbar border share one height, so the animated margin alone
            // decides how much of the toolbar is visible.
            m_row0.Height = new GridLength(TOOLBAR_HEIGHT);
            m_borderToolbar.Height = TOOLBAR_HEIGHT;

            // Move down
            this.m_borderToolbar.Margin = new Thickness(0, TOOLBAR_HEIGHT - BORDER_THICKNESS, 0, 0);

            // The toolbar border has no bottom edge and the image border no top edge, so together
            // they draw one frame around toolbar and content.
            m_borderToolbar.BorderThickness = new Thickness(BORDER_THICKNESS, BORDER_THICKNESS, BORDER_THICKNESS, 0);
            m_borderImage.BorderThickness = new Thickness(BORDER_THICKNESS, 0, BORDER_THICKNESS, BORDER_THICKNESS);
        }

        /// <summary>
        /// Must be called before the control loads; UserControl_Loaded reads the stored width once,
        /// and height is then derived from the aspect ratio.
        /// </summary>
        public void SetInitialSize(double desiredWidth, double desiredHeight)
        {
            m_desiredInitialWidth = desiredWidth;
            m_desiredInitialHeight = desiredHeight;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Example: content measured at 320 by 240 gives a ratio of 1.333; on a 1000-wide
            // canvas the default width is 400 and the height 300 before Resize adjusts for
            // borders.
            m_imageAspectRatio = m_image.ActualWidth / m_image.ActualHeight;

            double desiredWidth = m_canvas.ActualWidth * DEFAULT_SIZE;

            if (m_desiredInitialWidth > 0)
            {
                desiredWidth = m_desiredInitialWidth;
            }

            double desiredHeight = desiredWidth / m_imageAspectRatio;

            Resize(desiredWidth, desiredHeight);
        }

        /// <summary>
        /// Reads the new content's size after a forced layout pass; if its ActualWidth or
        /// ActualHeight is still zero, the current aspect ratio is kept.
        /// </summary>
        internal void ChangeContent(UIElement newContent)
        {
            double oldWidth = (m_image.Content as FrameworkElement).ActualWidth;
            double oldHeight = (m_image.Content as FrameworkElement).ActualHeight;

            m_image.Content = newContent;
            // Forces a layout pass so the new element reports real ActualWidth and ActualHeight
            // before they are read.
            m_image.UpdateLayout();

            double newWidth = (m_image.Content as FrameworkElement).ActualWidth;
            double newHeight = (m_image.Content as FrameworkElement).ActualHeight;

            if (newWidth > 0 && newHeight > 0)
            {
                m_imageAspectRatio = newWidth / newHeight;
            }

            // Keeps the current window width and derives height from the possibly updated ratio.
            Resize(this.ActualWidth, this.ActualWidth / m_imageAspectRatio);

        }

        private void Toolbar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing the mouse keeps move events coming while the pointer leaves the thin
            // toolbar during a fast drag.
            m_borderToolbar.CaptureMouse();
            m_lastPos = e.GetPosition(m_canvas);
        }

        private void Toolbar_MouseUp(object sender, MouseButtonEventArgs e)
        {
            m_borderToolbar.ReleaseMouseCapture();
        }

        private void Toolbar_MouseMove(object sender, MouseEventArgs e)
        {
            if (!m_borderToolbar.IsMouseCaptured)
            {
                return;
            }

            Point currPos = e.GetPosition(m_canvas);

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Example: Left at 100 with the mouse moving from x 50 to x 80 gives a desired
                // Left of 130.
                double desiredLeft = Canvas.GetLeft(this) + (currPos.X - m_lastPos.X);
                double desiredTop = Canvas.GetTop(this) + (currPos.Y - m_lastPos.Y);

                // Detect if we are outside of the canvas...
                if (desiredLeft < 0)
                {
                    desiredLeft = 0;
                }

                if (desiredTop < 0)
                {
                    desiredTop = 0;
                }

                // Right and bottom clamps run after the zero clamps, so a window larger than the
                // canvas ends up with a negative Left or Top.
                if (desiredLeft + this.ActualWidth > m_canvas.ActualWidth)
                {
                    desiredLeft = m_canvas.ActualWidth - this.ActualWidth;
                }

                if (desiredTop + this.ActualHeight > m_canvas.ActualHeight)
                {
                    desiredTop = m_canvas.ActualHeight - this.ActualHeight;
                }

                Canvas.SetLeft(this, desiredLeft);
                Canvas.SetTop(this, desiredTop);
            }

            // Updated even when the left button is up, so a later press-and-move does not jump by
            // the distance travelled meanwhile.
            m_lastPos = currPos;
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BringToTop();
        }

        /// <summary>
        /// Raises this control one above the highest ZIndex among all canvas children, itself
        /// included. Example: children at 0, 3 and 5 put this control at 6; clicking it again puts
        /// it at 7.
        /// </summary>
        private void BringToTop()
        {
            int maxZIndex = int.MinValue;

            foreach (UIElement uiElement in m_canvas.Children)
            {
                if(maxZIndex < Canvas.GetZIndex(uiElement))
                {
                    maxZIndex = Canvas.GetZIndex(uiElement);
                }
            }

            Canvas.SetZIndex(this, maxZIndex + 1);
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Slides the toolbar up into its row over 0.05 seconds; the animation holds its end
            // value, overriding the margin set in the constructor.
            ThicknessAnimation ta = new ThicknessAnimation();
            ta.From = new Thickness(0, TOOLBAR_HEIGHT - BORDER_THICKNESS, 0, 0);
            ta.To = new Thickness(0, 0, 0, 0);
            ta.Duration = new System.Windows.Duration(TimeSpan.FromSeconds(SECONDS_SHOW));

            m_borderToolbar.BeginAnimation(Border.MarginProperty, ta);

            
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Reverses the enter animation, moving the toolbar back to the 22-unit offset.
            ThicknessAnimation ta = new ThicknessAnimation();
            ta.From = new Thickness(0, 0, 0, 0);
            ta.To = new Thickness(0, TOOLBAR_HEIGHT - BORDER_THICKNESS, 0, 0);
            ta.Duration = new System.Windows.Duration(TimeSpan.FromSeconds(SECONDS_HIDE));

            m_borderToolbar.BeginAnimation(Border.MarginProperty, ta);
        }

        private void ResizeThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (!m_resizeThumb.IsMouseCaptured)
            {
                return;
            }

            // Uses the live mouse position rather than the drag event's change values, measured
            // against the position stored in ResizeThumb_DragStarted.
            Point currPos = Mouse.GetPosition(m_canvas);

            
            double deltaX = currPos.X - m_lastResizePos.X;
            double deltaY = currPos.Y - m_lastResizePos.Y;

            // The total offset is added to the starting size. Example: starting width 300 and a
            // 150-unit drag to the right give 450.
            double desiredWidth = m_widthBeforeResize + deltaX;
            double desiredHeight = m_heightBeforeResize + deltaY;

            // Width is held between 10% and 40% of the canvas width. Example: on a 1000-wide
            // canvas, 450 becomes 400 and 60 becomes 100.
            if (desiredWidth > m_canvas.ActualWidth * MAXIMUM_SIZE)
            {
                desiredWidth = m_canvas.ActualWidth * MAXIMUM_SIZE;
                desiredHeight = desiredWidth * m_imageAspectRatio;
            }

           

            if (desiredWidth < m_canvas.ActualWidth * MINIMUM_SIZE)
            {
                desiredWidth = m_canvas.ActualWidth * MINIMUM_SIZE;
                desiredHeight = desiredWidth * m_imageAspectRatio;
            }

            Resize(desiredWidth, desiredHeight);
        }

        /// <summary>
        /// Clips the requested size to the canvas edges, applies it, then recomputes one side so
        /// the content area between the borders matches m_imageAspectRatio. Non-positive requests
        /// leave that side unchanged, and widths below MINIMUM_WIDTH become 50.
        /// </summary>
        private void Resize(double desiredWidth, double desiredHeight)
        {
            if (Canvas.GetLeft(this) + desiredWidth >= m_canvas.ActualWidth)
            {
                desiredWidth = m_canvas.ActualWidth - Canvas.GetLeft(this);
            }

            if (Canvas.GetTop(this) + desiredHeight >= m_canvas.ActualHeight)
            {
                desiredHeight = m_canvas.ActualHeight - Canvas.GetTop(this);
            }

            if (desiredWidth > 0)
            {
                if (desiredWidth < MINIMUM_WIDTH)
                {
                    this.Width = MINIMUM_WIDTH;
                }
                else
                {
                    this.Width = desiredWidth;

                }                
            }

            if (desiredHeight > 0)
            {
                this.Height = desiredHeight;
            }

            // Don't let it grow outside the screen!!!
            int adjustedHeight = (int)this.Height - (int)m_borderToolbar.ActualHeight - (int)m_borderImage.BorderThickness.Bottom;

            int adjustedWidth = (int)this.Width - (int)m_borderImage.BorderThickness.Left - (int)m_borderImage.BorderThickness.Right;

            double currentAspectRatio = (double)adjustedWidth / (double)adjustedHeight;
            
            // An exact comparison, so nearly any mismatch from truncation triggers the
            // recalculation below.
            if (currentAspectRatio != this.m_imageAspectRatio)
            {
                var adjustedWidth_D = this.Width - (int)m_borderImage.BorderThickness.Left - (int)m_borderImage.BorderThickness.Right;
                // Height is rebuilt from the content width. Example: Width 400 gives 396 content
                // units; at a 4:3 ratio that is 297, plus 24 toolbar and 2 border gives 323.
                this.Height = Math.Ceiling(m_borderToolbar.ActualHeight + m_borderImage.BorderThickness.Bottom + Math.Ceiling(adjustedWidth_D) / m_imageAspectRatio);

                // If the rebuilt height runs past the canvas bottom, height is clipped and width
                // is derived from the remaining content height instead.
                if (Canvas.GetTop(this) + this.Height > m_canvas.ActualHeight)
                {
                    this.Height = m_canvas.ActualHeight - Canvas.GetTop(this);

                    var adjustedHeight_D = (double)this.Height - (double)m_borderToolbar.ActualHeight - (double)m_borderImage.BorderThickness.Bottom;
                    this.Width = Math.Ceiling(m_borderImage.BorderThickness.Right + m_borderImage.BorderThickness.Left + Math.Ceiling(adjustedHeight_D) * m_imageAspectRatio);

                }
            }
        }

        private void ResizeThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Sizes are rounded up so the drag starts from whole units.
            m_widthBeforeResize = Math.Ceiling(this.ActualWidth);
            m_heightBeforeResize = Math.Ceiling(this.ActualHeight);

            m_lastResizePos = Mouse.GetPosition(m_canvas);
        }

        private void ResizeThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Asks the service to remove the window registered under this control's content; if
            // nothing is registered, Remove does nothing.
            PictureInPictureService pipService = m_core.ServiceManager.GetService("CapSure2.PictureInPicture") as PictureInPictureService;
            
            try
            {
                pipService.Remove(m_content);
            }
            catch (InvalidCastException)
            {
            }
        }
    }
}
