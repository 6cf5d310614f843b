// Stand-in for the Windows SetupAPI: reads the devices from the file named by DEVICES,
// a line per interface: class GUID, a space, instance ID.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

        // The instance IDs of each open set; a handle is its index.
        static List<string[]> Sets = new List<string[]>();

        public static IntPtr SetupDiGetClassDevs(ref Guid cls, int enumerator, IntPtr parent, int flags)
        {
            string file = Environment.GetEnvironmentVariable("DEVICES");
            if (!File.Exists(file)) return -1;
            Guid c = cls;
            Sets.Add(File.ReadAllLines(file).Select(l => l.Split(' ', 2)).Where(p => Guid.TryParse(p[0], out Guid g) && g == c).Select(p => p[1]).ToArray());
            return Sets.Count - 1;
        }

        public static bool SetupDiEnumDeviceInterfaces(IntPtr set, IntPtr info, ref Guid cls, int index, ref SP_DEVICE_INTERFACE_DATA dia)
        {
            dia.InterfaceClassGuid = cls;
            dia.Reserved = index;
            return index < Sets[(int)set].Length;
        }

        public static bool SetupDiGetDeviceInterfaceDetail(IntPtr set, ref SP_DEVICE_INTERFACE_DATA dia, ref SP_DEVICE_INTERFACE_DETAIL_DATA didd, int size, ref int needed, ref SP_DEVINFO_DATA da)
        {
            da.DevInst = dia.Reserved;
            didd.DevicePath = @"\\?\" + Sets[(int)set][da.DevInst].Replace('\\', '#') + "#{" + dia.InterfaceClassGuid + "}";
            return true;
        }

        public static void SetupDiGetDeviceInstanceId(IntPtr set, ref SP_DEVINFO_DATA da, StringBuilder id, int size, out int needed)
        {
            id.Append(Sets[(int)set][da.DevInst]);
            needed = id.Length + 1;
        }

        public static void SetupDiDestroyDeviceInfoList(IntPtr set)
        {
            Sets[(int)set] = null;
        }
    }
}
