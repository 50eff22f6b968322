/*
 * Info puts the product version into the main window's shared dialog host; OpenDialog builds the
 * content and then opens the host, and OK closes it. WcWithTimeout is a WebClient whose requests
 * time out after 10 seconds.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace JetDriveToolbox
{
    /// <summary>
    /// info.xaml 的交互逻辑
    /// </summary>
    public partial class Info : UserControl
    {
        MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
        bool isInit = false;
        public void Initialize()
        {
            // The component tree is set up only once; its placement in the shared dialog host and
            // the version text are renewed on every call.
            if (!isInit) {
                this.InitializeComponent();
            }
            isInit = true;
            mainWindow.dialogContentControl.Content = InfoGrid;

            // The product version comes from the running assembly's file, e.g. "1.2.0" is shown as
            // the translated "version" text, a colon and "V1.2.0".
            string version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
            VersionMsg.Text = string.Format("{0}: V{1}",Common.GetTranslate("version"), version);
        }

        public void OpenDialog()
        {
            Initialize();
            mainWindow.SecondRightGrid.Visibility = Visibility.Visible;
            mainWindow.TsDialogHost.IsOpen = true;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // This hides the SecondRightGrid that OpenDialog showed.
            mainWindow.SecondRightGrid.Visibility = Visibility.Hidden;
            mainWindow.TsDialogHost.IsOpen = false;
        }
    }

    public class WcWithTimeout: WebClient
    {
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest wr = base.GetWebRequest(address);
            // The value is in milliseconds: 10000 is 10 seconds, set on each request this client
            // creates.
            wr.Timeout = 10000;
            return wr;
        }
    }
}
