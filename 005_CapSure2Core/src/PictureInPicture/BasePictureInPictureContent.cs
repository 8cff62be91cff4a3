using System.Windows;
using System.Windows.Controls;

namespace CapSure2.Core.PictureInPicture
{
	/// <summary>
	/// Base class for picture in picture media objects.
	/// </summary>
	public class BasePictureInPictureContent : IPictureInPictureContent
	{
		/// <summary>
		/// Toolbar control located at the bottom of the IPictureInPictureWindow
		/// </summary>
		public UIElement Toolbar { get { return m_toolbar; } }

		/// <summary>
		/// Main content to display in the IPictureInPictureWindow
		/// </summary>
		public UIElement Content { get { return m_content; } }

		private UIElement m_toolbar;
		private UIElement m_content;

		/// <summary>
		/// The content is shown as given. The toolbar always holds exactly one 18 by 18 close
		/// button.
		/// </summary>
		public BasePictureInPictureContent( UIElement content )
		{
			m_content = content;
			StackPanel toolbar = new StackPanel();
			toolbar.Orientation = Orientation.Horizontal;
			Button closeButton = new Button();
			closeButton.Content = "X";
			closeButton.Height = 18;
			closeButton.Width = 18;
			closeButton.Click += new RoutedEventHandler( closeButtonClick );
			toolbar.Children.Add( closeButton );
			m_toolbar = toolbar;
		}

		private void closeButtonClick( object sender, RoutedEventArgs e )
		{
			// Assumes the running Application implements ICore, otherwise the cast throws. The
			// service is looked up only when the button is pressed, so it need not exist at
			// construction.
			ICore core = (ICore) Application.Current;
			IPictureInPicture pipService = core.ServiceManager.GetService( eStdServices.PictureInPicture ) as IPictureInPicture;
			// Removes this content object itself, so the service must hold this same instance.
			pipService.Remove( this );
		}
	}
}
