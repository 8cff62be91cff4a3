/*
 * Pan and zoom control over the main area, with its transform, stepwise zoom, reset, toggle and
 * on/off state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CapSure2.Core.UserInterface
{
	public interface IPanZoom
	{
		Transform GetMainAreaTransform();

        ContentControl PanZoom { get; }
        
        void Reset();
        void Toggle();
        void ZoomIn();
        void ZoomOut();
        bool GetState();
	}
}
