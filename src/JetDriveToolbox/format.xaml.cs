/*
 * Finds removable drives, opens each through SMIFormatDLL and keeps only those whose reported chip
 * name contains "SM", then fills the panel when exactly one is found. The scan runs on a
 * background task and hands its result to the UI thread. A WMI watcher runs the scan again
 * whenever a volume arrives or leaves, and it stops when the grid is hidden. Formatting starts
 * only from the confirm dialog's callback and runs on a background task. The result dialog then
 * calls PostFormatProc, which unlocks the controls and scans again. btnEnabled and curLocked
 * decide whether a click on the start button does anything.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace JetDriveToolbox
{
    /// <summary>
    /// Snapshot of one matching drive; totalSize and availSize stay 0 when the volume's properties
    /// could not be read, which UpdateUI treats as unreadable.
    /// </summary>
    public class FormatDeviceInfo
    {
        /// <summary>
        /// Letter plus colon, e.g. "E:"; the format callback reopens the disk by its first
        /// character.
        /// </summary>
        public string driveLetter { get; set; }
        public string labelName { get; set; }
        public string formatType { get; set; }
        public long totalSize { get; set; }
        public long availSize { get; set; }
        public bool isLock { get; set; }
    }

    /// <summary>
    /// format.xaml 的交互逻辑
    /// </summary>
    public partial class Format : UserControl
    {
        TsDialog dialog = new TsDialog();
        ManagementEventWatcher watcher = new ManagementEventWatcher();
        /// <summary>
        /// Result of the latest finished scan; it is replaced as a whole and never changed in
        /// place, and the format target is always its first entry.
        /// </summary>
        List<FormatDeviceInfo> allJDGs = new List<FormatDeviceInfo>();
        MainWindow mainWindowObject = new MainWindow();
        /// <summary>
        /// Checked first by StartFormatBtn_Click; cleared during a scan or a running format and set
        /// again by SetButtonEnabled or PostFormatProc.
        /// </summary>
        bool btnEnabled;
        /// <summary>
        /// Lock state of the single detected drive; only UpdateUI's one-drive branch sets it, so
        /// with zero or several drives it keeps its last value.
        /// </summary>
        bool curLocked;

        /// <summary>
        /// Order matters: the component tree must exist before InitialSettings touches ProgBar and
        /// the buttons, and the scan has already begun before the watcher starts.
        /// </summary>
        public void Initialize()
        {
            this.InitializeComponent();
            InitialSettings();
            AddPnPEventWatcher();
            mainWindowObject.outerWindow.mainContentControl.Content = MainGrid;
            mainWindowObject.outerWindow.SecondRightGrid.Visibility = Visibility.Hidden;
        }

        private void AddPnPEventWatcher()
        {
            // EventType 2 and 3 are the WMI volume arrival and removal events, so plugging in or
            // pulling out a drive triggers a rescan.
            var query = new WqlEventQuery(
                "SELECT * FROM Win32_VolumeChangeEvent " +
                "WHERE EventType = 2 or EventType = 3");

            this.watcher.EventArrived += this.WatcherEventArrived;
            this.watcher.Query = query;
            this.watcher.Start();
        }

        /// <summary>
        /// Only hiding stops the watcher; nothing here starts it again when the grid becomes
        /// visible.
        /// </summary>
        private void GridVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false)
            {
                this.watcher.Stop();
            }
        }

        private void WatcherEventArrived(object sender, EventArrivedEventArgs e)
        {
            //EventWatcher is executed on a background thread and can't touch any UI components
            this.Dispatcher.Invoke(() => { InitialSettings(); });
        }

        /// <summary>
        /// async void: callers cannot await the scan, so overlapping calls can run at once; each
        /// fills its own list, and allJDGs is replaced by it only on the UI thread.
        /// </summary>
        private async void InitialSettings()
        {
            // The spinner shows and the start button is blocked until UpdateUI ends the scan.
            ProgBar.Visibility = Visibility.Visible;
            SetButtonEnabled(false);
            // Filled only by the background task and published to allJDGs after the await, so
            // UpdateUI never sees a half-built list.
            List<FormatDeviceInfo> foundJDGs = new List<FormatDeviceInfo>();
            await Task.Factory.StartNew(
                () =>
                {
                    foreach (DriveInfo d in DriveInfo.GetDrives())
                    {
                        // Only removable drives are probed; fixed, network and optical drives are
                        // skipped.
                        if (d.DriveType == DriveType.Removable)
                        {
                            try
                            {
                                IntPtr pDisk = IntPtr.Zero;
                                // Unmanaged 128-byte buffer that GetChipName fills and that is
                                // read back as an ANSI string.
                                IntPtr pChipName = Marshal.AllocHGlobal(128);
                                // Drive name "E:\" gives "E", which OpenDisk takes as a char.
                                string curDrive = d.Name.Substring(0, 1);

                                // Lock state and chip name are read only when OpenDisk returns 0.
                                if (SMIFormatDLL.OpenDisk(Convert.ToChar(curDrive), ref pDisk) == 0)
                                {
                                    bool isLock = false;
                                    SMIFormatDLL.GetSecurityData(pDisk, ref isLock);
                                    SMIFormatDLL.GetChipName(pDisk, pChipName);
                                    string chipName = Marshal.PtrToStringAnsi(pChipName);
                                    // Drives whose chip name lacks "SM" are left out of the list.
                                    if (chipName.Contains("SM"))
                                    {
                                        string deviceName = string.Empty, fileSys = string.Empty;
                                        Int64 totalSpace = 0, availSpace = 0;
                                        // If a property throws, the drive stays listed with a
                                        // placeholder label and whatever values were read before
                                        // the throw; when VolumeLabel throws first, both sizes
                                        // stay 0.
                                        try
                                        {
                                            deviceName = d.VolumeLabel;
                                            totalSpace = d.TotalSize;
                                            availSpace = d.AvailableFreeSpace;
                                            fileSys = d.DriveFormat;
                                        }
                                        catch { deviceName = Common.GetTranslate("unknown_dev_name"); }
                                        foundJDGs.Add(
                                        new FormatDeviceInfo()
                                        {
                                            driveLetter = string.Format("{0}:", curDrive),
                                            labelName = deviceName,
                                            totalSize = totalSpace,
                                            availSize = availSpace,
                                            formatType = fileSys,
                                            isLock = isLock
                                        });
                                    }
                                }
                                Marshal.FreeHGlobal(pChipName);
                            }
                            catch { }
                        }
                    }
                }, TaskCreationOptions.LongRunning | TaskCreationOptions.PreferFairness);
            // The await resumes on the UI thread, so allJDGs and the controls are updated there.
            allJDGs = foundJDGs;
            UpdateUI();
        }

        private void ShowLabelInformation(object sender, MouseButtonEventArgs e)
        {
            dialog.OpenDialog((int)TsDialog.CntType.Confirm, Common.GetTranslate("label_info"), "", null, null, "", "", true);
        }

        private void ShowFormatTypeInformation(object sender, MouseButtonEventArgs e)
        {
            dialog.OpenDialog((int)TsDialog.CntType.Confirm, Common.GetTranslate("format_info"), "", null, null, "", "", true);
        }

        /// <summary>
        /// With exactly one drive the panel is filled; with none or several, ToggleView is
        /// collapsed and a dialog explains, because formatting always targets allJDGs[0].
        /// </summary>
        private void UpdateUI()
        {
            ProgBar.Visibility = Visibility.Hidden;
            int listCnt = allJDGs.Count;
            if (listCnt == 1)
            {
                try
                {
                    FormatDeviceInfo deviceInfo = allJDGs[0];
                    LabelElem.Text = deviceInfo.labelName;
                    curLocked = deviceInfo.isLock;
                    // A locked drive disables the controls and shows a dialog whose callback opens
                    // Unlock for that drive letter.
                    if (curLocked)
                    {
                        ToggleAllButtons(false);
                        dialog.OpenDialog((int)TsDialog.CntType.Exclamation, Common.GetTranslate("jdg_unlock_request"), "",
                            () => new Unlock().OpenDialog(deviceInfo.driveLetter), null, "", "", true);
                        CapacityElem.Text = Common.GetTranslate("jdg_is_locked");
                        FormatElem.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // Both sizes 0 means the properties could not be read; the early return
                        // leaves ToggleView collapsed and the button blocked as InitialSettings
                        // left it.
                        if (deviceInfo.totalSize == 0 && deviceInfo.availSize == 0)
                        {
                            ToggleView.Visibility = Visibility.Collapsed;
                            dialog.OpenDialog((int)TsDialog.CntType.Exclamation,
                                Common.GetTranslate("jdg_no_get_info") + "\r\n" + Common.GetTranslate("reinsert_dev"),
                                "", null, null, "", "", true);
                            return;
                        }

                        ToggleAllButtons(true);
                        // Total and free bytes go through Common.FormatBytes into the translated
                        // capacity_info format string.
                        CapacityElem.Text = string.Format(Common.GetTranslate("capacity_info"), Common.FormatBytes(deviceInfo.totalSize), Common.FormatBytes(deviceInfo.availSize));
                        FormatElem.Text = deviceInfo.formatType;
                        FormatElem.Visibility = Visibility.Visible;
                    }
                }
                catch { }
                // Reached for an unlocked readable drive, for a locked one and after an exception
                // in the try block; only the early return skips it.
                ToggleView.Visibility = Visibility.Visible;
            }
            else
            {
                ToggleView.Visibility = Visibility.Collapsed;
                if (listCnt == 0)
                    dialog.OpenDialog((int)TsDialog.CntType.Exclamation, Common.GetTranslate("detect_no_jdg_device"), "", null, null, "", "", true);
                else
                    dialog.OpenDialog((int)TsDialog.CntType.Exclamation, Common.GetTranslate("detect_many_jdg_device"), "", null, null, "", "", true);
            }
        }

        private void ToggleAllButtons(Boolean isEnabled)
        {
            // The radio buttons and label box follow isEnabled; disabling also greys them and the
            // dock, and enabling returns them to the look format.xaml gives them.
            exFAT.Focusable = isEnabled;
            exFAT.IsHitTestVisible = isEnabled;
            FAT32.Focusable = isEnabled;
            FAT32.IsHitTestVisible = isEnabled;
            DriveLabel.IsReadOnly = !isEnabled;
            if (!isEnabled)
            {
                exFAT.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF8E8E93"));
                exFAT.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF8E8E93"));
                FAT32.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF8E8E93"));
                FAT32.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF8E8E93"));
                DriveLabel.Style = (Style)FindResource("TsDisableTextBox");
                FormatDock.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFEFEFF4"));
            }
            else
            {
                exFAT.ClearValue(ForegroundProperty);
                exFAT.ClearValue(BackgroundProperty);
                FAT32.ClearValue(ForegroundProperty);
                FAT32.ClearValue(BackgroundProperty);
                DriveLabel.ClearValue(StyleProperty);
                FormatDock.ClearValue(Panel.BackgroundProperty);
            }
            // This also sets btnEnabled, so a locked drive makes StartFormatBtn_Click return at
            // its first check.
            SetButtonEnabled(isEnabled);
        }

        private void StartFormatBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clicks do nothing during a scan or a running format.
            if (!btnEnabled)
            {
                return;
            }

            // A locked drive gets the unlock request again and no format confirmation.
            if (curLocked)
            {
                dialog.OpenDialog((int)TsDialog.CntType.Exclamation, Common.GetTranslate("jdg_unlock_request"), "", null, null, "", "", true);
                return;
            }
            dialog.OpenDialog((int)TsDialog.CntType.Exclamation, Common.GetTranslate("format_double_confirm"), String.Empty,
                async delegate ()
                {
                    string label = DriveLabel.Text;
                    // A checked exFAT radio button gives "exFAT"; otherwise FAT32 is used.
                    string format = (bool)exFAT.IsChecked ? "exFAT" : "FAT32";
                    // Empty when a rescan in between has found no drive.
                    string driveLetter = allJDGs.Count > 0 ? allJDGs[0].driveLetter : string.Empty;
                    IntPtr pDisk = IntPtr.Zero;
                    int result = -1;
                    // The progress panel shows, the button is blocked and the main list view is
                    // made unclickable; PostFormatProc undoes each of these.
                    ProgWrapper.Visibility = Visibility.Visible;
                    StartFormatBtn.Style = (Style)FindResource("TsDisabledButtonStyle");
                    btnEnabled = false;
                    mainWindowObject.ToggleListviewClickable(false);

                    Common.Wait(100);

                    // The failure dialog runs PostFormatProc, which undoes the locks set above.
                    if (driveLetter.Length == 0)
                    {
                        ShowFinalDialog(result);
                        return;
                    }
                    // If OpenDisk does not return 0, result stays -1 and the failure dialog
                    // follows.
                    if (SMIFormatDLL.OpenDisk(driveLetter[0], ref pDisk) == 0)
                    {
                        ChangeProgressBar(10, 500);
                        // The format call runs off the UI thread so the progress animation keeps
                        // moving; result is written there and read after the await.
                        await Task.Factory.StartNew(() =>
                        {
                            if (format == "FAT32")
                            {
                                result = SMIFormatDLL.FAT32(pDisk, label);
                            }
                            else
                            {
                                result = SMIFormatDLL.exFAT(pDisk, label);
                            }
                        }, TaskCreationOptions.LongRunning | TaskCreationOptions.PreferFairness);
                    }
                    ShowFinalDialog(result);
                }
            , null, "", "", false);
        }

        /// <summary>
        /// The bar animates to 100 first; 0 counts as success and any other value, including the
        /// initial -1, as failure, and both dialogs run PostFormatProc.
        /// </summary>
        private void ShowFinalDialog(int result)
        {
            ChangeProgressBar(100, 500);
            if (result == 0)
            {
                dialog.OpenDialog((int)TsDialog.CntType.Acknowledge, Common.GetTranslate("format_success"), "", PostFormatProc, null, "", "", true);
            }
            else
            {
                dialog.OpenDialog((int)TsDialog.CntType.Error, Common.GetTranslate("format_fail"), "", PostFormatProc, null, "", "", true);
            }
        }

        /// <summary>
        /// Undoes the locks set when the format began, resets the bar to 0 in 1 ms, and scans again
        /// so the panel shows the drive's new label and file system.
        /// </summary>
        private void PostFormatProc()
        {
            StartFormatBtn.Style = (Style)FindResource("TsRegularButtonStyle");
            btnEnabled = true;
            ProgWrapper.Visibility = Visibility.Collapsed;
            mainWindowObject.ToggleListviewClickable(true);
            ChangeProgressBar(0, 1);
            InitialSettings();
        }

        /// <summary>
        /// Animates Prog to percent over delay milliseconds, then waits the same time so later steps
        /// follow the visible change, e.g. 10 over 500 ms.
        /// </summary>
        protected void ChangeProgressBar(Int32 percent, double delay = 500)
        {
            Prog.BeginAnimation(ProgressBar.ValueProperty, new DoubleAnimation(percent, TimeSpan.FromMilliseconds(delay)));
            Common.Wait(delay);
        }

        /// <summary>
        /// Keeps btnEnabled and the button style in step; the format path sets both directly
        /// instead.
        /// </summary>
        private void SetButtonEnabled(Boolean enable)
        {
            btnEnabled = enable;
            StartFormatBtn.Style = enable ? (Style)FindResource("TsRegularButtonStyle") : (Style)FindResource("TsDisabledButtonStyle");
        }
    }
}
