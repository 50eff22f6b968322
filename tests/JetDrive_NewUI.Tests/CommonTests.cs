using System.Globalization;
using JetDriveToolbox;
using Xunit;

namespace JetDrive_NewUI.Tests
{
    public class CommonTests
    {
        [Fact]
        public void GetTranslateHasATextForEveryKeyTheCodePasses()
        {
            string[] keys =
            {
                "unknown_dev_name", "label_info", "format_info", "jdg_unlock_request", "jdg_is_locked",
                "jdg_no_get_info", "reinsert_dev", "capacity_info", "detect_no_jdg_device",
                "detect_many_jdg_device", "format_double_confirm", "format_success", "format_fail",
                "version", "ok", "cancel",
            };
            foreach (string key in keys)
            {
                Assert.False(string.IsNullOrEmpty(Common.GetTranslate(key)), key);
            }
            // Format.UpdateUI fills the capacity line with the total, then the free space.
            Assert.Equal("Capacity: 2 GB, free: 1 GB", string.Format(Common.GetTranslate("capacity_info"), "2 GB", "1 GB"));
        }

        [Fact]
        public void FormatBytesTakesTheLargestUnitOf1024UpToTB()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal("0 B", Common.FormatBytes(0));
            Assert.Equal("1023 B", Common.FormatBytes(1023));
            Assert.Equal("1 KB", Common.FormatBytes(1024));
            Assert.Equal("1.5 KB", Common.FormatBytes(1536));
            Assert.Equal("1024 TB", Common.FormatBytes(1L << 50));
        }
    }
}
