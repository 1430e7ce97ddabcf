/*
 * Checks how AppleItem turns the web API's firmware JSON into list rows and how it formats
 * download progress. The first test deserializes two entries and checks the derived filename, the
 * size text, the starting progress text and two flags that start true. The second builds a 1 GB
 * item, steps setDownloadProgress across each unit boundary and records PropertyChanged names
 * along the way.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

namespace iTunesCleanup.Tests
{
    public class AppleItemTests
    {
        // Two firmware entries in the shape of the web API's ipsw list.
        private const string IpswJson = @"[
  { ""identifier"": ""iPhone15,2"", ""buildid"": ""21A329"", ""version"": ""17.0"",
    ""url"": ""https://updates.example.com/iPhone15,2_17.0_21A329_Restore.ipsw"",
    ""filesize"": 6979321856, ""uploaddate"": ""2023-09-12T17:11:55Z"", ""signed"": true },
  { ""identifier"": ""iPad13,1"", ""buildid"": ""21A329"", ""version"": ""17.0"",
    ""url"": ""https://updates.example.com/iPad_17.0_21A329_Restore.ipsw"",
    ""filesize"": 524288, ""uploaddate"": ""2023-09-12T17:11:55Z"", ""signed"": true }
]";

        private static AppleItem ItemOfSize(long filesize)
        {
            // Only filesize is set, so every other field keeps whatever the deserializer leaves
            // it, and the list wrapper matches the shape the API sends.
            return JsonConvert.DeserializeObject<List<AppleItem>>("[{\"filesize\": " + filesize + "}]")[0];
        }

        [Fact]
        public void FirmwareListParsesIntoTickedRows()
        {
            List<AppleItem> items = JsonConvert.DeserializeObject<List<AppleItem>>(IpswJson);

            Assert.Equal(2, items.Count);
            Assert.Equal("iPhone15,2", items[0].identifier);
            Assert.Equal("17.0", items[0].version);
            // The filename is the last path segment of url, not built from identifier and version,
            // as the iPad entry shows.
            Assert.Equal("iPhone15,2_17.0_21A329_Restore.ipsw", items[0].filename);
            Assert.Equal("iPad_17.0_21A329_Restore.ipsw", items[1].filename);
            // Sizes divide by 1024 per unit and show two decimals: 6979321856 is exactly 6.5 ×
            // 1024³, and 524288 is 512 × 1024.
            Assert.Equal("6.50GB", items[0].strFilesize);
            Assert.Equal("512.00KB", items[1].strFilesize);
            Assert.Equal("0.00B/6.50GB", items[0].downloadProgress);
            Assert.Equal("0.00B/512.00KB", items[1].downloadProgress);
            Assert.All(items, item => Assert.True(item.download));
            Assert.All(items, item => Assert.True(item.chkBxEnable));
        }

        [Fact]
        public void ProgressTextUnitsAndChangeNotifications()
        {
            AppleItem item = ItemOfSize(1024L * 1024 * 1024);
            var changed = new List<string>();
            item.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            item.setDownloadProgress(1023);
            Assert.Equal("1023.00B/1.00GB", item.downloadProgress);
            item.setDownloadProgress(1024);
            Assert.Equal("1.00KB/1.00GB", item.downloadProgress);
            // 1048575 B is 1023.999 KB, which rounds to 1024.00 at two decimals, so the unit
            // switches only at exactly 1024 × 1024 B.
            item.setDownloadProgress(1024 * 1024 - 1);
            Assert.Equal("1024.00KB/1.00GB", item.downloadProgress);
            item.setDownloadProgress(1024 * 1024);
            Assert.Equal("1.00MB/1.00GB", item.downloadProgress);
            item.setDownloadProgress(1024L * 1024 * 1024 - 1);
            Assert.Equal("1024.00MB/1.00GB", item.downloadProgress);
            // Progress past the total is shown as given, not capped.
            item.setDownloadProgress(3L * 1024 * 1024 * 1024);
            Assert.Equal("3.00GB/1.00GB", item.downloadProgress);

            item.download = false;
            // Distinct keeps first-seen order, so this checks that only these two names were
            // raised and that the progress notifications came first.
            Assert.Equal(new[] { "downloadProgress", "download" }, changed.Distinct());
        }
    }
}
