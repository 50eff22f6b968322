using System;
using System.Runtime.InteropServices;

namespace JetDriveToolbox
{
    /// <summary>
    /// The drive controller's native library, SMIFormatDLL.dll, beside the program. Every call
    /// returns 0 for success.
    /// </summary>
    public static class SMIFormatDLL
    {
        private const string dllName = "SMIFormatDLL.dll";

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        public static extern int OpenDisk(char driveLetter, ref IntPtr hDisk);

        [DllImport(dllName)]
        public static extern int GetSecurityData(IntPtr hDisk, ref bool isLock);

        /// <summary>
        /// Writes the chip name as ANSI text into a 128-byte buffer of the caller's.
        /// </summary>
        [DllImport(dllName)]
        public static extern int GetChipName(IntPtr hDisk, IntPtr chipName);

        /// <summary>
        /// Locks the drive with password when isLock is true, otherwise unlocks it with password.
        /// </summary>
        [DllImport(dllName, CharSet = CharSet.Ansi)]
        public static extern int SetSecurityData(IntPtr hDisk, bool isLock, string password);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        public static extern int FAT32(IntPtr hDisk, string label);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        public static extern int exFAT(IntPtr hDisk, string label);
    }
}
