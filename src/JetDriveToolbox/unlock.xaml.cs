/*
 * Asks for a numeric password and tries to unlock the drive chosen through OpenDialog, sharing the
 * main window's dialog host with other dialogs. The drive letter is stored before the dialog
 * opens. The confirm handler closes the dialog, runs the disk calls on a worker thread and reports
 * success or failure in the main window's snackbar.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace JetDriveToolbox
{
    /// <summary>
    /// unlock.xaml 的互動邏輯
    /// </summary>
    public partial class Unlock : UserControl
    {
        private MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
        /// <summary>
        /// Empty until OpenDialog sets it. An empty letter makes the unlock attempt report failure
        /// without touching a disk.
        /// </summary>
        private string letter = String.Empty;

        public void Initialize()
        {
            InitializeComponent();
            mainWindow.dialogContentControl.Content = MainGrid;
        }

        public void OpenDialog(string driveLetter)
        {
            letter = driveLetter;
            Initialize();
            mainWindow.SecondRightGrid.Visibility = Visibility.Visible;
            mainWindow.TsDialogHost.IsOpen = true;
        }

        private async void FirstButton_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.SecondRightGrid.Visibility = Visibility.Hidden;
            mainWindow.TsDialogHost.IsOpen = false;
            // Stays -1, the failure case, unless SetSecurityData runs and returns its own code.
            // Only 0 counts as success.
            int result = -1;

            // Read on the UI thread; the disk calls run off it, after the dialog has already closed.
            string passwd = LockPasswdField.Password;
            await Task.Run(() =>
            {
                IntPtr hDev = IntPtr.Zero;

                if (letter.Length == 0)
                {
                    return;
                }

                if (SMIFormatDLL.OpenDisk(letter[0], ref hDev) == 0)
                {
                    result = SMIFormatDLL.SetSecurityData(hDev, false, passwd);
                }
            });

            if (result == 0)
                mainWindow.SnackBar.MessageQueue.Enqueue("您的JetDrive Go解鎖成功");
            else
                mainWindow.SnackBar.MessageQueue.Enqueue("您的JetDrive Go解鎖失敗");
        }

        private void SecondButton_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.SecondRightGrid.Visibility = Visibility.Hidden;
            mainWindow.TsDialogHost.IsOpen = false;
        }

        private void PasswordBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex(@"[0-9]+");
            // Typed text without any digit is marked handled so it never reaches the password box.
            if (!regex.IsMatch(e.Text))
            {
                e.Handled = true;
            }
        }
    }
}
