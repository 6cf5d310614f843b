// Stand-in for the Windows SetupAPI; the README tells its input.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
namespace Mantra.Shared.General
{
    public class Win32
    {
        public struct SP_DEVINFO_DATA { public int DevInst; }
        public struct SP_DEVICE_INTERFACE_DATA { public Guid InterfaceClassGuid; public int Reserved; }
        public struct SP_DEVICE_INTERFACE_DETAIL_DATA { public string DevicePath; }

        public class Device
        {
            public SP_DEVINFO_DATA da;
            public SP_DEVICE_INTERFACE_DATA dia;
            public SP_DEVICE_INTERFACE_DETAIL_DATA didd;
            public string InstanceID;
        }

        static string[] Set(IntPtr set) => (string[])GCHandle.FromIntPtr(set).Target;

        /// <summary>
        /// Ignores enumerator, parent and flags; the real call uses them to narrow the set.
        /// </summary>
        public static IntPtr SetupDiGetClassDevs(ref Guid cls, int enumerator, IntPtr parent, int flags)
        {
            string file = Environment.GetEnvironmentVariable("DEVICES");
            if (!File.Exists(file)) return -1;
            Guid c = cls;
            return GCHandle.ToIntPtr(GCHandle.Alloc(File.ReadAllLines(file).Select(l => l.Split(' ', 2)).Where(p => Guid.TryParse(p[0], out Guid g) && g == c).Select(p => p[1]).ToArray()));
        }

        public static bool SetupDiEnumDeviceInterfaces(IntPtr set, IntPtr info, ref Guid cls, int index, ref SP_DEVICE_INTERFACE_DATA dia)
        {
            dia.InterfaceClassGuid = cls;
            dia.Reserved = index;
            return index < Set(set).Length;
        }

        /// <summary>
        /// Ignores size and leaves needed unset, always returning true; the real call fails on a
        /// too-small size and reports the required one.
        /// </summary>
        public static bool SetupDiGetDeviceInterfaceDetail(IntPtr set, ref SP_DEVICE_INTERFACE_DATA dia, ref SP_DEVICE_INTERFACE_DETAIL_DATA didd, int size, ref int needed, ref SP_DEVINFO_DATA da)
        {
            da.DevInst = dia.Reserved;
            didd.DevicePath = @"\\?\" + Set(set)[da.DevInst].Replace('\\', '#') + "#{" + dia.InterfaceClassGuid + "}";
            return true;
        }

        public static void SetupDiGetDeviceInstanceId(IntPtr set, ref SP_DEVINFO_DATA da, StringBuilder id, int size, out int needed)
        {
            id.Append(Set(set)[da.DevInst]);
            needed = id.Length + 1;
        }

        public static void SetupDiDestroyDeviceInfoList(IntPtr set)
        {
            GCHandle.FromIntPtr(set).Free();
        }
    }
}
