namespace CapSure2.UserInterface
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Button that slides its panel in or out: each click flips IsSlided; in CleanMode clicks
    /// leave it as it is. What IsSlided means (open or closed) is up to the panel.
    /// </summary>
    public class SliderButton2 : Button
    {
        public static readonly DependencyProperty IsSlidedProperty =
            DependencyProperty.Register("IsSlided", typeof(bool), typeof(SliderButton2), new UIPropertyMetadata(false));

        public static readonly DependencyProperty CleanModeProperty =
            DependencyProperty.Register("CleanMode", typeof(bool), typeof(SliderButton2), new UIPropertyMetadata(false));

        public bool IsSlided
        {
            get { return (bool)GetValue(IsSlidedProperty); }
            set { SetValue(IsSlidedProperty, value); }
        }

        public bool CleanMode
        {
            get { return (bool)GetValue(CleanModeProperty); }
            set { SetValue(CleanModeProperty, value); }
        }

        protected override void OnClick()
        {
            if (!this.CleanMode)
            {
                this.IsSlided = !this.IsSlided;
            }

            base.OnClick();
        }
    }
}
