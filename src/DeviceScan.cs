/*
 * Lists the device interfaces of one interface class through the Win32 SetupDi calls and stores
 * each device under its instance ID. The constructor walks indices from zero and stops at the
 * first index the enumeration call rejects. The device info list is destroyed afterwards, even
 * when a detail lookup throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Mantra.Shared.General;
namespace PFUtility
{
    public class DeviceScan : Dictionary<string, Mantra.Shared.General.Win32.Device>
    {
        internal DeviceScan(Guid DeviceInterfaceClass)
        {
            IntPtr DataSet = Win32.SetupDiGetClassDevs(ref DeviceInterfaceClass, 0, IntPtr.Zero, 18);
            // A handle of -1 means the set could not be opened, and the dictionary is left empty.
            if (DataSet.ToInt64() != -1)
            {
                IntPtr bufferptr = Marshal.AllocHGlobal(2048);

                bool success = true;
                int deviceIndex = 0;

                try
                {
                    do
                    {
                        Win32.Device dev = new Win32.Device();
                        Win32.SP_DEVINFO_DATA da = dev.da;
                        Win32.SP_DEVICE_INTERFACE_DATA dia = dev.dia;
                        Win32.SP_DEVICE_INTERFACE_DETAIL_DATA didd = dev.didd;

                        // A false result here is the normal end of the list; the index still
                        // advances, but the loop then exits.
                        success = Win32.SetupDiEnumDeviceInterfaces(DataSet, IntPtr.Zero, ref DeviceInterfaceClass, deviceIndex, ref dia);
                        if (success)
                        {
                            int cbdyn = 0;

                            success = Win32.SetupDiGetDeviceInterfaceDetail(DataSet, ref dia, ref didd, 2048, ref cbdyn, ref da);
                            if (success)
                            {
                                StringBuilder sb = new StringBuilder(2048);
                                Win32.SetupDiGetDeviceInstanceId(DataSet, ref da, sb, 2048, out cbdyn);
                                dev.InstanceID = sb.ToString();
                                dev.da = da;
                                dev.dia = dia;
                                dev.didd = didd;
                                // Add throws if two devices report the same instance ID.
                                this.Add(dev.InstanceID, dev);
                            }
                            else
                            {
                                // The exception message is only the numeric Win32 error code.
                                throw new Exception(Marshal.GetLastWin32Error().ToString());
                            }
                        }
                        deviceIndex += 1;
                    } while (success);
                }
                finally
                {
                    Marshal.FreeHGlobal(bufferptr);
                    Win32.SetupDiDestroyDeviceInfoList(DataSet);
                }

            }
        }

    }
}
