using System;
using System.Windows;

namespace CapSure2.Core.PictureInPicture
{
	/// <summary>
	/// Object that can be added and used by PictureInPicture Service
	/// </summary>
	public interface IPictureInPictureContent
	{
        /// <summary>
        /// Toolbar and content are separate elements, so the host can place them apart.
        /// </summary>
        UIElement Toolbar { get; }
        UIElement Content { get; }
	}
}
