/*
 * Contract for the camera acquisition service: grabbing a frame as a bitmap, starting snapshots,
 * freezing the high-resolution image and releasing the camera when a session ends.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace CapSure2.Core.Acqusition
{
    /// <summary>
    /// Service interface for Acquisition Service
    /// </summary>
    public interface IAcqusitionService
    {
        BitmapSource SnapFrame();
        void StartSnapshot();
        void UnfreezeCameraOnSessionEnd();
        void _captureFullBtn_Click(object sender, RoutedEventArgs e);
        void FreezeHiResImage(bool freeze);
        bool HDImageCaptureRequested { get; }
        string VideoSourceName { get; }
    }
}
