/*
 * Lets the user draw one new gesture on an ink canvas, checks it, and saves it as a gesture with
 * an icon. Each collected stroke needs at least 10 points; it is then encoded into a string and
 * passed to the shared recognizer from AllViewModel.getNM(). An unrecognized stroke gets a fresh
 * thumbnail and enables Save. A recognized one shows the existing gesture's icon and keeps Save
 * disabled. Saving registers the gesture under a generated name, writes its PNG icon, closes the
 * window and sends the parent page to Page3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Drawing;
using System.Windows.Media.Imaging;




namespace Gesture2Launch
{
	public partial class AddWindow : Window
	{
		/// <summary>
		/// The only stroke the window works with; every new press or touch removes it from the
		/// canvas, so at most one drawn gesture is kept.
		/// </summary>
		Stroke lastStroke = null;
		/// <summary>
		/// Set only when preRecognzie finds the stroke unrecognized; saveImg writes this image to
		/// disk as the new gesture's icon.
		/// </summary>
		System.Drawing.Image imgCreate = null;
		/// <summary>
		/// Encoded stroke from preRecognzie, used both for recognition and as the data passed to
		/// AddGesture.
		/// </summary>
		string dataString = null; 
		/// <summary>
		/// Assigned by saveImg and handed to Page3 after a successful save.
		/// </summary>
		string GUID_NAME = null;
		SecondPage parentPage = null;
		
		public AddWindow(SecondPage parent)
		{
			parentPage = parent;
			this.InitializeComponent();
		}
		
		
		private void previewMouseLeftButtonDown(object sender, System.Windows.RoutedEventArgs e)
		{
			drawLabel.Visibility = System.Windows.Visibility.Hidden;
			Tip_wnd.Visibility = System.Windows.Visibility.Hidden;
			if (lastStroke != null)
			{
				ink.Strokes.Remove(lastStroke);
			}
		}
		
		private void previewTouchDown(object sender, System.Windows.RoutedEventArgs e) {
			drawLabel.Visibility = System.Windows.Visibility.Hidden;
			Tip_wnd.Visibility = System.Windows.Visibility.Hidden;
			if (lastStroke != null) {
				ink.Strokes.Remove(lastStroke);
			}
		}

		/// <summary>
		/// Returns the window to its starting state: no stroke, hint label visible, no preview and
		/// Save disabled.
		/// </summary>
		private void clearStroke(System.Object sender, System.Windows.RoutedEventArgs e)
		{
			if (lastStroke != null)
			{
				ink.Strokes.Remove(lastStroke);
			}
			drawLabel.Visibility = System.Windows.Visibility.Visible;
			Tip_wnd.Visibility = System.Windows.Visibility.Hidden;
			Save.IsEnabled = false;
			imageview.Source = null;
			
		}
		
		/// <summary>
		/// Save is enabled only when the stroke is valid and does not match an existing gesture;
		/// every other case disables it.
		/// </summary>
		private void InkCanvas_StrokeCollected(Object sender, InkCanvasStrokeCollectedEventArgs e) {
			lastStroke = e.Stroke;
			
			bool vaild = ifStrokeVaild(lastStroke);
			if (vaild) {
				bool newGesture = preRecognzie(lastStroke);
				
				if (newGesture) { //如果为新手势
					Save.IsEnabled = true;
					drawLabel.Visibility = System.Windows.Visibility.Hidden;
					Tip_wnd.Visibility = System.Windows.Visibility.Hidden;
					
				}
				else {
					Save.IsEnabled = false;
					Tip_wnd.Visibility = System.Windows.Visibility.Visible;
					drawLabel1.Content = App.Current.FindResource("Gesture Existed").ToString();
				}
			}
			else {
				Tip_wnd.Visibility = System.Windows.Visibility.Visible;
				drawLabel1.Content = App.Current.FindResource("Gesture Invalid").ToString(); 
				Save.IsEnabled = false;
				imageview.Source = null;
			}
		}
		
		
		
		private bool preRecognzie(Stroke stroke) {
			// Each point becomes two chars, X then Y, with the fractional part dropped, so the
			// capacity is two per point; for example (123.7, 45.2) becomes the char codes 123 and
			// 45.
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder( stroke.StylusPoints.Count * 2 );
			foreach (StylusPoint p in lastStroke.StylusPoints) {
				stringBuilder.Append((char)p.X);
				stringBuilder.Append((char)p.Y);
			}
			dataString = stringBuilder.ToString();
			
			string gestureName = AllViewModel.getNM().getGestureName(dataString);
			
			// No existing gesture matched, so a preview thumbnail is built from the stroke's
			// points and the stroke counts as new.
			if (gestureName.Equals(NativeCodeManager.UNRECOGNIZED)) {
				List<PointF> pointsF = new List<PointF>();
				foreach (StylusPoint p in stroke.StylusPoints)
				{
					pointsF.Add(new PointF((float)p.X,(float)p.Y));
				}
				imgCreate = GestureThumbnail.Create(pointsF.ToArray(), 350, 350 ,20f);
				imageview.Source = GestureThumbnail.GetImageSource(imgCreate);
				return true;
			}
			else {
				
				//取得图片关联
				Bitmap iconbitmap = null;
				
				// Names longer than one char are user gestures whose icons saveImg wrote under
				// AppData as name.png; single-char names are looked up among the embedded
				// resources.
				if (gestureName.Length > 1)
				{
					string iconPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Gesture2Launch\gestureIcon";
					if (!Directory.Exists(iconPath)) Directory.CreateDirectory(iconPath);
					string filePath = iconPath + "\\" + gestureName + ".png";
					iconbitmap = new System.Drawing.Bitmap(filePath, false);
				} else {
					iconbitmap = Gesture2Launch.Properties.Resources.ResourceManager.GetObject(gestureName) as System.Drawing.Bitmap;
				}
				
				BitmapImage BI= new BitmapImage();
				MemoryStream stream = new MemoryStream();
				// The bitmap is copied into memory as PNG so it can be disposed right away.
				// Position is reset to 0 so BitmapImage reads from the start of the stream.
				iconbitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				iconbitmap.Dispose();
				stream.Position = 0;
				BI.BeginInit();
				BI.StreamSource = stream;
				BI.EndInit();
				imageview.Source = BI;
				
				return false;
				//已存在 显示现有的
			}
		} 
		
		
		private void Save_Click(System.Object sender, System.Windows.RoutedEventArgs e)
		{
			// The window closes whether or not the save worked; navigation happens only after a
			// successful save.
			bool saved = saveImg();
			Close();
			if (!saved) return;
			Page3 page = new Page3(GUID_NAME, true, 2);
			parentPage.NavigationService.Navigate(page);
		}
		
		
		private bool saveImg() {
			// An empty encoding means no points were captured, so nothing is registered.
			if (dataString.Length == 0) {
				return false;
			}				
			DateTime now = DateTime.Now;
			// Name is the current UTC file time followed by a new GUID; the same name is used for
			// the stored gesture, the icon file and the pattern list.
			GUID_NAME = now.ToFileTimeUtc().ToString() + System.Guid.NewGuid().ToString();
			//write to default.xml
			bool check = AllViewModel.getNM().AddGesture(GUID_NAME, dataString);
			if (!check) {
				return false;
			}
			
			string iconPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Gesture2Launch\gestureIcon";
			if (!Directory.Exists(iconPath)) Directory.CreateDirectory(iconPath);
			
			// Naming the icon after the gesture lets preRecognzie find it later when the
			// recognizer returns this name.
			string filePath = iconPath + "\\" + GUID_NAME + ".png";
			imgCreate.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);
			
			AllViewModel.addToGesturePatternList(GUID_NAME);
			return true;
			
		}
		
		private bool ifStrokeVaild(Stroke stroke) {
			int size = stroke.StylusPoints.Count;
			// Strokes with fewer than 10 points, such as a quick tap, are rejected.
			if (size < 10) {
				return false;
			}
			return true;
		}
		
		private void UpdateLine(Stroke currentStroke) {
			
			
			StylusPoint first = currentStroke.StylusPoints[0];
			StylusPoint last = currentStroke.StylusPoints.Last();
			System.Windows.Point firstPoint = new System.Windows.Point(first.X, first.Y);
			System.Windows.Media.Pen myPen = new System.Windows.Media.Pen();
			myPen.StartLineCap = PenLineCap.Round;
			myPen.EndLineCap = PenLineCap.Round;
			myPen.Brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(20, 51, 204));
			myPen.Thickness = 5;
			
			DrawingVisual drawingVisual = new DrawingVisual();
			DrawingContext drawingContext = drawingVisual.RenderOpen();
			
			try
			{
				VisualBrush vb = new VisualBrush(ink);
				drawingContext.DrawRectangle(vb, null, new Rect(new System.Windows.Point(), new System.Windows.Size(120, 120)));
			}
			finally
			{
				if (drawingContext != null)
				{
					((IDisposable) drawingContext).Dispose();
				}
			}
		}
	}
}
