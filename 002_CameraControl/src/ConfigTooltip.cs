using System.Windows.Controls;

namespace CameraControl
{
    /// <summary>
    /// Tool tip content of the camera-configuration icon on the iRez tab (MainWindow.xaml, cfgToolTip).
    /// No code fills it.
    /// </summary>
    public class ConfigTooltip : UserControl
    {
    }
}
