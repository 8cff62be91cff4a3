/*
 * Wraps a content element for a picture-in-picture host and builds a right-aligned toolbar of
 * three square image buttons beside it: hide/show, make main, and remove. The constructor creates
 * the toolbar once, and the properties only hand out those stored objects. No click handlers are
 * attached here, so callers reach the buttons through their properties to wire up behaviour.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using CapSure2.Core.PictureInPicture;

namespace CapSure2.VideoSources
{
	public class PictureInPictureContentForVideoSources : IPictureInPictureContent
	{
		/// <summary>
		/// Used as both width and height in device-independent units, so each button is a 20x20
		/// square.
		/// </summary>
		private const int BUTTON_SIZE = 20;
		private UIElement m_toolbar;
		private UIElement m_content;

		private Button m_closeButton;
		private Button m_hideButton;
		private Button m_mainButton;

		public UIElement Toolbar
		{
			get
			{
				return m_toolbar;
			}
		}

		public UIElement Content
		{
			get
			{
				return m_content;
			}
		}

		public Button CloseButton
		{
			get
			{
				return m_closeButton;
			}
		}

		public Button HideButton
		{
			get
			{
				return m_hideButton;
			}
		}

		public Button MainButton
		{
			get
			{
				return m_mainButton;
			}
		}

		/// <summary>
		/// The content is stored as given without a null check, so a null argument makes Content
		/// return null.
		/// </summary>
		public PictureInPictureContentForVideoSources(UIElement content)
		{
			m_content = content;

			// Create the new toolbar
			var stackPanel = new DockPanel();
			// Right alignment pins the toolbar to the right edge of the space its host gives it.
			stackPanel.HorizontalAlignment = HorizontalAlignment.Right;

			// The hide/show button
			m_hideButton = new Button();
			m_hideButton.Width = BUTTON_SIZE;
			m_hideButton.Height = BUTTON_SIZE;
			var image = new System.Windows.Controls.Image();
			// The pack URI points at an icon compiled as a resource into the CapSure2.VideoSources
			// assembly, so the path must match that resource exactly.
			image.Source = new BitmapImage(new Uri("pack://application:,,,/CapSure2.VideoSources;component/Resources/Icons/hide.png"));
			m_hideButton.Content = image;
			m_hideButton.ToolTip = "Show/Hide Source";
			// The order of adding sets the on-screen order; with the panel's default left docking,
			// the buttons run hide, main, close from left to right.
			stackPanel.Children.Add(m_hideButton);

			// The make main button
			m_mainButton = new Button();
			m_mainButton.Width = BUTTON_SIZE;
			m_mainButton.Height = BUTTON_SIZE;
			var image2 = new System.Windows.Controls.Image();
			image2.Source = new BitmapImage(new Uri("pack://application:,,,/CapSure2.VideoSources;component/Resources/Icons/make-main.png"));
			m_mainButton.Content = image2;
			m_mainButton.ToolTip = "Set As Main Source";
			stackPanel.Children.Add(m_mainButton);

			// The close button
			m_closeButton = new Button();
			m_closeButton.Width = BUTTON_SIZE;
			m_closeButton.Height = BUTTON_SIZE;
			var image3 = new System.Windows.Controls.Image();
			image3.Source = new BitmapImage(new Uri("pack://application:,,,/CapSure2.VideoSources;component/Resources/Icons/close-button.png"));
			m_closeButton.Content = image3;
			m_closeButton.ToolTip = "Remove Source";
			stackPanel.Children.Add(m_closeButton);

			// Set the toolbar
			m_toolbar = stackPanel;
		}
	}
}
