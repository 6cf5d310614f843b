/*
 * Tests DeviceScan through the stub SetupAPI, which reads lines of a class GUID and an instance ID
 * from the file named in DEVICES. The tests share one random class GUID.
 */
using System;
using System.IO;
using Xunit;
namespace PFUtility
{
    public class DeviceScanTests
    {
        static Guid Class = Guid.NewGuid();

        static DeviceScan Scan(params string[] lines)
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, lines);
            Environment.SetEnvironmentVariable("DEVICES", file);
            return new DeviceScan(Class);
        }

        [Fact]
        public void ListsTheClassInterfacesByInstanceId()
        {
            DeviceScan scan = Scan(Class + @" USB\A\1", Guid.NewGuid() + @" HID\B", Class + @" USB\C\2");
            Assert.Equal(new[] { @"USB\A\1", @"USB\C\2" }, scan.Keys);
            // Backslashes become # and the class GUID is appended in braces, so USB\C\2 gives
            // \\?\USB#C#2#{guid}.
            Assert.Equal(@"\\?\USB#C#2#{" + Class + "}", scan[@"USB\C\2"].didd.DevicePath);
        }

        [Fact]
        public void UnopenedSetGivesEmptyScan()
        {
            // With DEVICES unset, the stub returns -1 instead of a set.
            Environment.SetEnvironmentVariable("DEVICES", null);
            Assert.Empty(new DeviceScan(Class));
        }

        [Fact]
        public void RepeatedInstanceIdThrows()
        {
            Assert.Throws<ArgumentException>(() => Scan(Class + @" USB\A", Class + @" USB\A"));
        }
    }
}
