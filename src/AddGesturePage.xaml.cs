/*
 * Lets the user draw a new gesture on an ink canvas and save it. Each collected stroke with at
 * least 10 points is encoded into a string and checked against the native recognizer. An
 * unrecognized stroke gets a thumbnail preview and enables Save; a recognized one shows the
 * existing gesture's image and keeps Save disabled. The stroke handler fills lastStroke,
 * dataString and imgCreate, and saveImg then uses them. It registers the gesture under a new
 * unique name, writes the thumbnail PNG under AppData, and Save_Click navigates to Page3 with that
 * name.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Principal;

namespace Gesture2Launch
{
    /// <summary>
    /// Interaction logic for AddGesturePage.xaml
    /// </summary>
    public partial class AddGesturePage : Page
    {
        /// <summary>
        /// Holds only the most recent stroke. It is removed on the next press, so the canvas shows
        /// one gesture at a time.
        /// </summary>
        private Stroke lastStroke;
        private System.Drawing.Image imgCreate;
        /// <summary>
        /// The encoded stroke built by preRecognzie. saveImg passes it as the gesture data.
        /// </summary>
        private string dataString;
        /// <summary>
        /// Set by saveImg and handed to Page3 so the next page can bind an action to the new
        /// gesture.
        /// </summary>
        private string GUID_NAME = null;
        public AddGesturePage()
        {
            InitializeComponent();
        }

        private void Setting_click(object sender, RoutedEventArgs e)
        {
            SettingWnd wnd = new SettingWnd();
            wnd.ShowDialog();
        }
        //=======================================================
        private void About_click(object sender, RoutedEventArgs e)
        {
            AboutWindow_OEm aboutWindow = new AboutWindow_OEm();
            aboutWindow.ShowDialog();

        }

        private void Help_click(object sender, RoutedEventArgs e)
        {
            UserTipWindow helpWindow = new UserTipWindow();
            helpWindow.ShowDialog();

        }
        private void previewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // A new press starts a fresh drawing. The hint and tip are hidden and the previous
            // stroke is removed.
            drawLabel.Visibility = Visibility.Hidden;
            Tip_wnd.Visibility = Visibility.Hidden;
            //  clear the stroke drawn
            if (lastStroke != null)
            {
                ink.Strokes.Remove(lastStroke);
            }
        }

        private void previewTouchDown(object sender, RoutedEventArgs e)
        {
            drawLabel.Visibility = Visibility.Hidden;
            Tip_wnd.Visibility = Visibility.Hidden;
            //  clear the stroke drawn
            if (lastStroke != null)
            {
                ink.Strokes.Remove(lastStroke);
            }
            return;
        }

        private void clearStroke(object sender, RoutedEventArgs e)
        {
            if (lastStroke != null)
            {
                ink.Strokes.Remove(lastStroke);
            }
            // Returns the page to its initial state: hint visible, Save disabled, preview cleared.
            drawLabel.Visibility = Visibility.Visible;
            Tip_wnd.Visibility = Visibility.Hidden;
            Save.IsEnabled = false;
            imageview.Source = null;
            return;
        }

        private void InkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            lastStroke = e.Stroke;
            // There are three outcomes. Fewer than 10 points shows "Gesture Invalid". A stroke the
            // recognizer already knows shows "Gesture Existed". A new stroke enables Save.
            if (ifStrokeVaild(lastStroke))
            {
                if (preRecognzie(lastStroke))
                {
                    Save.IsEnabled = true;
                    drawLabel.Visibility = Visibility.Hidden;
                    Tip_wnd.Visibility = Visibility.Hidden;
                }
                else
                {
                    Save.IsEnabled = false;
                    Tip_wnd.Visibility = Visibility.Visible;
                    drawLabel1.Content = Application.Current.FindResource("Gesture Existed").ToString();

                }
            }
            else
            {
                Tip_wnd.Visibility = Visibility.Visible;
                drawLabel1.Content = Application.Current.FindResource("Gesture Invalid").ToString();
                Save.IsEnabled = false;
                imageview.Source = null;
            }
        }  //  end of func

        private bool preRecognzie(Stroke stroke)
        {
            StylusPointCollection spc = stroke.StylusPoints;
            // Each point adds two chars, X then Y, each truncated to ushort. The string is
            // therefore twice the point count; for example, (12.7, 300.2) appends the char codes
            // 12 and 300.
            StringBuilder sb = new StringBuilder(spc.Count * 2);
            foreach (StylusPoint sp in lastStroke.StylusPoints)
            {
                sb.Append((char)(ushort)sp.X);
                sb.Append((char)(ushort)sp.Y);
            }
            dataString = sb.ToString();
            string gestureName = AllViewModel.getNM().getGestureName(dataString); 
            // An unrecognized stroke is new. It is redrawn as a 350x350 thumbnail, kept in
            // imgCreate for saveImg and previewed.
            if (gestureName.Equals(NativeCodeManager.UNRECOGNIZED))
            {
                List<System.Drawing.PointF> pointsList = new List<System.Drawing.PointF>();
                foreach (StylusPoint sp in stroke.StylusPoints)
                {
                    pointsList.Add(new System.Drawing.PointF((float)sp.X, (float)sp.Y));
                }
                imgCreate = GestureThumbnail.Create(pointsList.ToArray(), 350, 350, 20);
                imageview.Source = GestureThumbnail.GetImageSource(imgCreate);
                return true;
            }
            else // show  preconfigured gesture gesture figure
            {
                System.Drawing.Bitmap iconbitmap = null;
                // Names longer than one character are user gestures whose PNG is stored in AppData
                // under their own name. Single-character names are looked up as bundled resource
                // bitmaps.
                if (gestureName.Length > 1)
                {
                    String iconPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Gesture2Launch\gestureIcon";
                    if (!Directory.Exists(iconPath))
                    {
                        Directory.CreateDirectory(iconPath);
                    }
                    String filePath = iconPath + @"\" + gestureName + ".png";
                    iconbitmap = new System.Drawing.Bitmap(filePath, false);
                }
                else
                    iconbitmap = Properties.Resources.ResourceManager.GetObject(gestureName) as System.Drawing.Bitmap;

                BitmapImage actionImgSrc = new BitmapImage();
                // The bitmap is converted to a PNG stream and rewound so that BitmapImage decodes
                // it from the start.
                MemoryStream stream2 = new MemoryStream();
                iconbitmap.Save(stream2, System.Drawing.Imaging.ImageFormat.Png);
                iconbitmap.Dispose();
                stream2.Position = 0;
                actionImgSrc.BeginInit();
                actionImgSrc.StreamSource = stream2;
                actionImgSrc.EndInit();
                imageview.Source = actionImgSrc;
                // Returning false tells the caller the gesture already exists, so Save stays
                // disabled.
                return false;
            }
        }  //   end of   preRecognzie


        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Navigation happens only when registration and the file write succeed. Page3 receives
            // the new gesture name.
            if (!saveImg())
                return;
            Page3 page = new Page3(GUID_NAME, true, 2);
            this.NavigationService.Navigate(page);

        }
        private void Back_click(object sender, RoutedEventArgs e)
        {
            SecondPage page = new SecondPage();
            this.NavigationService.Navigate(page);
        }

        private bool saveImg()
        {
            // An empty encoding means there is nothing to register.
            if(dataString.Length==0)
            {
                return false;
            }
            System.DateTime currentTime = System.DateTime.Now;

            // The name is the decimal UTC file time followed by a hyphenated GUID. It serves as
            // both the recognizer's gesture name and the PNG file name.
            GUID_NAME = currentTime.ToFileTimeUtc().ToString() + Guid.NewGuid().ToString() ; //  create a unique name for generated thumbnails. 
            // The gesture is registered with the native manager first. Only if that succeeds are
            // the thumbnail written and the pattern list updated, so a failed add leaves no file
            // or list entry.
            bool result=AllViewModel.getNM().AddGesture(GUID_NAME, dataString);
            if (result == false)   //  add gesture => return.  previous operation failed. 
            {
                return false;
            }
            String iconPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Gesture2Launch\gestureIcon";
            if(!Directory.Exists(iconPath))
            {
                Directory.CreateDirectory(iconPath);
            }
            // The thumbnail is saved as <name>.png. preRecognzie later loads it from this same
            // folder when the gesture is recognized.
            String filePath = iconPath + @"\" + GUID_NAME + ".png";
            imgCreate.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);
            AllViewModel.addToGesturePatternList(GUID_NAME);  
            return true;
        }

        private bool ifStrokeVaild(Stroke stroke)
        {
            int x = stroke.StylusPoints.Count;
            // The minimum stroke length is 10 points; for example, 9 points is rejected as
            // invalid.
            if (x < 10)
            {
                return false;
            }
            else
                return true;
        }
        private void UpdateLine(Stroke currentStroke)
        {
            // Reads the first and last points of the stroke and prepares a round-capped blue pen 5
            // units thick.
            StylusPoint first = currentStroke.StylusPoints[0];
            StylusPoint last = currentStroke.StylusPoints.Last();
            Point fPoint = new Point(first.X, first.Y);
            Point lPoint = new Point(last.X, last.Y);
            Pen pen = new System.Windows.Media.Pen();
            pen.StartLineCap = PenLineCap.Round;
            pen.EndLineCap = PenLineCap.Round;
            pen.Brush = new SolidColorBrush(Color.FromRgb(20, 51, 204));
            pen.Thickness = 5;

            DrawingVisual drawVis = new DrawingVisual();
            DrawingContext dc = drawVis.RenderOpen();

            try
            {
                // Paints a snapshot of the ink canvas through a VisualBrush into a 120x120
                // rectangle.
                VisualBrush visbrush = new VisualBrush(ink);

                dc.DrawRectangle(visbrush, null, new Rect(new Point(), new Size(120, 120)));
            }
            finally
            {
                // Closing the context in finally commits the drawing and releases the context even
                // if painting throws.
                dc.Close();
            }
        }
    }
}
