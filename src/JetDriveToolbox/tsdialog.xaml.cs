/*
 * Shows a reusable message dialog in the main window's dialog host. OpenDialog rebuilds the
 * control, moves its MainGrid into the host's content control, sets the icon, title, message and
 * button captions, and opens the host. The caller's callbacks wait in fields until a button is
 * clicked. Each click handler hides the overlay grid and closes the host before running its
 * callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace JetDriveToolbox
{
    /// <summary>
    /// tsdialog.xaml 的互動邏輯
    /// </summary>
    public partial class TsDialog : UserControl
    {
        /// <summary>
        /// Signatures for the actions run after the first or second button closes the dialog.
        /// </summary>
        public delegate void BtnOneCallback();
        public delegate void BtnTwoCallback();

        /// <summary>
        /// The dialog types in OpenDialog's order: 0 success, 1 fail, 2 information, 3 warning.
        /// </summary>
        public enum CntType { Acknowledge, Error, Confirm, Exclamation }

        /// <summary>
        /// The application's main window, whose dialog host and overlay grid every method here
        /// drives.
        /// </summary>
        private MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
        /// <summary>
        /// These start as no-ops, but OpenDialog overwrites both with its arguments, which default
        /// to null, so the click handlers invoke them null-conditionally.
        /// </summary>
        public BtnOneCallback btnOneCB = () => { return; };
        public BtnTwoCallback btnTwoCB = () => { return; };

        public void Initialize()
        {
            InitializeComponent();
            // Hands the freshly built grid to the shared host, replacing whatever dialog content
            // it showed before.
            mainWindow.dialogContentControl.Content = MainGrid;
        }

        /// <summary>
        /// 最簡單的使用方法。只有取消和確認，會提示什麼東西
        /// </summary>
        /// <param name="type">0 success,1 fail,2 information,3 warning</param>
        /// <param name="message">內容</param>
        /// <param name="title">不輸入就是type的值</param>
        /// <param name="btnOneCallback">button 1 作用</param>
        /// <param name="btnTwoCallback">button 2 作用</param>
        public void OpenDialog(int type, string message, string title = "", BtnOneCallback btnOneCallback = null, BtnTwoCallback btnTwoCallback = null, string btnFirstStr = "", string btnSecondStr = "", bool hideSecond = true)
        {
            Initialize();
            mainWindow.SecondRightGrid.Visibility = Visibility.Visible;
            MessageBlock.Text = message;

            string imgSrcTemplate = "../Resources/Images/ic_log_{0}.png";
            
            // Type 0 gives the success icon and title, and 3 gives the warning ones. A number
            // outside 0..3 matches no case, so no icon or title is set here.
            switch (type)
            {
                case (int)CntType.Acknowledge:
                    TypeImg.Source = new BitmapImage(new Uri(string.Format(imgSrcTemplate, "success"), UriKind.Relative));
                    Title.Text = "Success";
                    break;
                case (int)CntType.Error:
                    TypeImg.Source = new BitmapImage(new Uri(string.Format(imgSrcTemplate, "fail"), UriKind.Relative));
                    Title.Text = "Failure";
                    break;
                case (int)CntType.Confirm:
                    TypeImg.Source = new BitmapImage(new Uri(string.Format(imgSrcTemplate, "info"), UriKind.Relative));
                    Title.Text = "Information";
                    break;
                case (int)CntType.Exclamation:
                    TypeImg.Source = new BitmapImage(new Uri(string.Format(imgSrcTemplate, "warning"), UriKind.Relative));
                    Title.Text = "Warning";
                    break;
            }
            if (!string.IsNullOrEmpty(title)) { Title.Text = title; }
            mainWindow.TsDialogHost.IsOpen = true;

            btnOneCB = btnOneCallback;
            btnTwoCB = btnTwoCallback;

            // Empty captions fall back to the translated OK and Cancel texts.
            if (btnFirstStr.Length == 0) { btnFirstStr = Common.GetTranslate("ok"); }
            if (btnSecondStr.Length == 0) { btnSecondStr = Common.GetTranslate("cancel"); }

            FirstButton.Content = btnFirstStr;
            SecondButton.Content = btnSecondStr;

            // In WPF, Hidden (unlike Collapsed) keeps the button's layout space.
            SecondButton.Visibility = hideSecond ? Visibility.Hidden : Visibility.Visible;
        }

        private void FirstButton_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.SecondRightGrid.Visibility = Visibility.Hidden;
            mainWindow.TsDialogHost.IsOpen = false;
            btnOneCB?.Invoke();
        }

        private void SecondButton_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.SecondRightGrid.Visibility = Visibility.Hidden;
            mainWindow.TsDialogHost.IsOpen = false;
            btnTwoCB?.Invoke();
        }
    }
}
