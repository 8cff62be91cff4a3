using System.Windows;

namespace CameraControl
{
    /// <summary>
    /// Starts the camera pad window (StartupUri); switches are read by MainWindow itself.
    /// </summary>
    public partial class App : Application
    {
    }
}
