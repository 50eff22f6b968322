/*
 * RecoveryDeviceInfo holds one drive's letter, label, file system and its total and free sizes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JetDriveToolbox
{
    public class RecoveryDeviceInfo
    {
        public string DriveLetter { get; set; }
        public string LabelName { get; set; }
        public string FormatType { get; set; }
        public Int64 TotalSize { get; set; }
        public Int64 AvailSize { get; set; }
    }
}
