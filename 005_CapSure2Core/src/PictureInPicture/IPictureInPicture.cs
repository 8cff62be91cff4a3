/*
 * Contract for the picture-in-picture service, which holds content objects and lets callers show,
 * hide, swap, place and stack each one; the content object is the key for every per-window call.
 */
using System.Windows;
using System.Windows.Controls;

namespace CapSure2.Core.PictureInPicture
{
	public interface IPictureInPicture
	{
		void Add(IPictureInPictureContent pipContent);
		void Remove(IPictureInPictureContent pipContent);
		void SwitchContent(IPictureInPictureContent oldContent, UIElement newContent);
		void ToggleVisibility(IPictureInPictureContent pipContent);
		Rect GetWindowRect(IPictureInPictureContent pipContent);
		void SetWindowRect(IPictureInPictureContent pipContent, Rect windowRect);
		int GetZIndex(IPictureInPictureContent pipContent);
		void SetZIndex(IPictureInPictureContent pipContent, int zIndex);
		Rect PreviousPIPRect { get; set; }
		IPictureInPictureContent PreviousMainWindow { get; set; }
	}
}
