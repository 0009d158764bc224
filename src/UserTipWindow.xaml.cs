/*
 * Shows a multi-page tip wizard whose pages are panels switched between Visible and Hidden by the
 * Next and Back handlers. The page order depends on App.is_Basic. When it is false,
 * Create_gesture_tip sits between ChooseGestureTip and Call_CapturerTip. When it is true, that
 * page is skipped. In basic mode the constructor also swaps in resource-based text and two
 * basic-mode images.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.IO;

namespace Gesture2Launch
{

    public partial class UserTipWindow : Window
    {

        public UserTipWindow()
        {
            InitializeComponent();
            //try to localize
            if (App.is_Basic == true)
            {
                // This runs after InitializeComponent, so the named controls already exist.
                CallGestureTip_text_1.Text = Application.Current.FindResource("Basic_tip_title_2_1").ToString();
                System.Windows.Media.Imaging.BitmapImage bi3 = new System.Windows.Media.Imaging.BitmapImage();
                // WPF's BitmapImage cannot take a System.Drawing.Bitmap, so the embedded bitmap is
                // re-encoded as PNG into a memory stream. The stream is rewound to position 0, or
                // the decoder would start reading at its end.
                System.Drawing.Bitmap bmp = Gesture2Launch.Properties.Resources.ResourceManager.GetObject("usertips_2_1_basic") as System.Drawing.Bitmap;               
                MemoryStream stream = new MemoryStream();
                bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                bmp.Dispose();
                stream.Position = 0;
                bi3.BeginInit();
                bi3.StreamSource = stream;
                bi3.EndInit();
                this.CallGestureTip_img_1.Source = bi3;
                // The same conversion is repeated for the second image, with a fresh stream and
                // BitmapImage so the first image keeps its own source.
                bi3 = new System.Windows.Media.Imaging.BitmapImage();
                bmp = Gesture2Launch.Properties.Resources.ResourceManager.GetObject("usertips_2_2_basic") as System.Drawing.Bitmap;
                stream = new MemoryStream();
                bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                bmp.Dispose();
                stream.Position = 0;
                bi3.BeginInit();
                bi3.StreamSource = stream;
                bi3.EndInit();
                this.CallGestureTip_img_2.Source = bi3;
            }

        }



        private void Call_CapturerTip_back(object sender, RoutedEventArgs e)
        {
            Call_CapturerTip.Visibility = Visibility.Hidden;
            if (App.is_Basic == false)
            {
                Create_gesture_tip.Visibility = Visibility.Visible;
            }
            else
            {
                ChooseGestureTip.Visibility = Visibility.Visible;
            }
        }

        private void ChooseGestureTip_next(Object sender, RoutedEventArgs e)
        {
            ChooseGestureTip.Visibility = Visibility.Hidden;
            if (App.is_Basic == false)
            {
                Create_gesture_tip.Visibility = Visibility.Visible;
            }
            else
            {
                Call_CapturerTip.Visibility = Visibility.Visible;
            }
        }

        private void CloseWindow(Object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Back from the create page returns to the choose page in either mode.
        /// </summary>
        private void CreateGestureTip_back(Object sender, RoutedEventArgs e)
        {
            Create_gesture_tip.Visibility = Visibility.Hidden;
            ChooseGestureTip.Visibility = Visibility.Visible;
        }

        private void CreateGestureTip_Next(Object sender, RoutedEventArgs e)
        {
            Create_gesture_tip.Visibility = Visibility.Hidden;
            Call_CapturerTip.Visibility = Visibility.Visible;
        }

    }
}
