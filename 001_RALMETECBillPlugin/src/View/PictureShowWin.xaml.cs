/*
 * Displays a supplied bitmap in a window that the user drags with the left mouse button and closes
 * through a mouse-button handler.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace RALMETEC.Bill.Plugin.View
{
	/// <summary>
	/// PictureShowWin.xaml 的交互逻辑
	/// </summary>
	public partial class PictureShowWin : Window
    {
		public PictureShowWin(BitmapImage bm)
        {
			InitializeComponent();

			// Window.DragMove only works while the left button is pressed, so it is called from
			// this event alone.
			MouseLeftButtonDown += PictureShowWin_MouseLeftButtonDown;
			imageCrl.Source = bm;
        }

        private void PictureShowWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
			this.DragMove();
        }

        /// <summary>
        /// The MouseButtonEventArgs signature means this must be attached to a mouse-button event,
        /// not a Click event.
        /// </summary>
        private void btnCloseWin_Click(object sender, MouseButtonEventArgs e)
        {
			this.Close();
        }
    }
}
