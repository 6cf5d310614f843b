/*
 * Prints each interface of the argument's class GUID: instance ID, then device path.
 */
#:project ../src/PFUtility.csproj
using PFUtility;

foreach (var dev in new DeviceScan(Guid.Parse(args[0])).Values)
    Console.WriteLine(dev.InstanceID + " " + dev.didd.DevicePath);
