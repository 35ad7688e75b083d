// Stands in for the NativeUsbLib USB-tree library. There is no USB host controller here: UsbBus.Refresh() builds the tree from $STUBS_DATA (env STUBS_DATA, default <ApplicationData>/stubs)/usb.xml: <usb><controller><hub …><device description="…" manufacturer="…" serial="…" speed="UsbHighSpeed" driverKey="…" connected="true"/><hub …>…</hub></hub></controller></usb>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace NativeUsbLib
{
    /// <summary>The Win32 pieces DeviceFactory.BuildDevice names (never reached when the tree comes from usb.xml).</summary>
    public static class UsbApi
    {
        public const int GENERIC_WRITE = 0x40000000;
        public const int FILE_SHARE_WRITE = 0x2;
        public const int OPEN_EXISTING = 0x3;
        public const int IOCTL_USB_GET_NODE_CONNECTION_INFORMATION_EX = 0x220448;
        public const int IOCTL_USB_GET_NODE_CONNECTION_NAME = 0x220414;

        public enum USB_CONNECTION_STATUS { NoDeviceConnected = 0, DeviceConnected = 1 }

        public enum UsbDeviceClass : byte { HubDevice = 0x09 }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class USB_DEVICE_DESCRIPTOR
        {
            public UsbDeviceClass bDeviceClass;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct USB_NODE_CONNECTION_INFORMATION_EX
        {
            public int ConnectionIndex;
            public USB_DEVICE_DESCRIPTOR DeviceDescriptor;
            public USB_CONNECTION_STATUS ConnectionStatus;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct USB_NODE_CONNECTION_NAME
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string NodeName;
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr CreateFile(string lpFileName, int dwDesiredAccess, int dwShareMode, IntPtr lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool DeviceIoControl(IntPtr hDevice, int dwIoControlCode, IntPtr lpInBuffer, int nInBufferSize, IntPtr lpOutBuffer, int nOutBufferSize, out int lpBytesReturned, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);
    }

    public class Device
    {
        protected Device() { DeviceDescription = Manufacturer = SerialNumber = Speed = DriverKey = string.Empty; }

        public UsbApi.USB_NODE_CONNECTION_INFORMATION_EX NodeConnectionInfo { get; set; }
        public string DeviceDescription { get; internal set; }
        public string Manufacturer { get; internal set; }
        public string SerialNumber { get; internal set; }
        public string Speed { get; internal set; }
        public string DriverKey { get; internal set; }
        public bool IsConnected { get { return NodeConnectionInfo.ConnectionStatus == UsbApi.USB_CONNECTION_STATUS.DeviceConnected; } }
    }

    public class UsbDevice : Device
    {
        /// <summary>
        /// Both UsbDevice constructors have empty bodies and ignore every argument, unlike the
        /// library, whose constructors query the device itself; here Build sets the properties
        /// after construction.
        /// </summary>
        public UsbDevice(Device parent, UsbApi.USB_DEVICE_DESCRIPTOR deviceDescriptor, int adapterNumber) { }
        public UsbDevice(Device parent, UsbApi.USB_DEVICE_DESCRIPTOR deviceDescriptor, int adapterNumber, string devicePath) { }
    }

    public class UsbHub : Device
    {
        internal readonly List<Device> devices = new List<Device>();

        /// <summary>
        /// The hub constructor likewise ignores its arguments and opens no hub, so its children
        /// come from Build reading usb.xml rather than from the hub's ports.
        /// </summary>
        public UsbHub(Device parent, UsbApi.USB_DEVICE_DESCRIPTOR deviceDescriptor, string devicePath) { }

        /// <summary>What hangs on the hub's ports: devices and further hubs.</summary>
        public IEnumerable<Device> Devices { get { return devices; } }
    }

    public class UsbController
    {
        internal readonly List<UsbHub> hubs = new List<UsbHub>();

        /// <summary>The controller's root hubs.</summary>
        public IEnumerable<UsbHub> Hubs { get { return hubs; } }
    }

    public class UsbBus
    {
        List<UsbController> controllers = new List<UsbController>();

        public IEnumerable<UsbController> Controller { get { return controllers; } }

        /// <summary>Reads the controller/hub/device tree from usb.xml; none when the file is absent.</summary>
        public void Refresh()
        {
            string file = StubsData.PathOf("usb.xml");
            // Each Refresh replaces the whole tree with what usb.xml holds instead of enumerating
            // the machine's host controllers as the library does; with no file the bus has no
            // controllers.
            controllers = new List<UsbController>();
            if (!File.Exists(file)) return;
            foreach (XElement c in XDocument.Load(file).Root.Elements("controller"))
            {
                var controller = new UsbController();
                int port = 0;
                foreach (XElement h in c.Elements("hub"))
                    controller.hubs.Add((UsbHub)Build(null, h, ++port));
                controllers.Add(controller);
            }
        }

        static Device Build(Device parent, XElement e, int port)
        {
            bool isHub = e.Name == "hub";
            var descriptor = new UsbApi.USB_DEVICE_DESCRIPTOR();
            if (isHub) descriptor.bDeviceClass = UsbApi.UsbDeviceClass.HubDevice;
            Device d = isHub ? (Device)new UsbHub(parent, descriptor, null)
                             : new UsbDevice(parent, descriptor, port, null);
            d.DeviceDescription = (string)e.Attribute("description") ?? string.Empty;
            d.Manufacturer = (string)e.Attribute("manufacturer") ?? string.Empty;
            d.SerialNumber = (string)e.Attribute("serial") ?? string.Empty;
            d.Speed = (string)e.Attribute("speed") ?? string.Empty;
            d.DriverKey = (string)e.Attribute("driverKey") ?? string.Empty;
            bool connected = !string.Equals((string)e.Attribute("connected"), "false", StringComparison.OrdinalIgnoreCase);
            d.NodeConnectionInfo = new UsbApi.USB_NODE_CONNECTION_INFORMATION_EX
            {
                ConnectionIndex = port,
                DeviceDescriptor = descriptor,
                ConnectionStatus = connected ? UsbApi.USB_CONNECTION_STATUS.DeviceConnected : UsbApi.USB_CONNECTION_STATUS.NoDeviceConnected
            };
            if (isHub)
            {
                int child = 0;
                foreach (XElement x in e.Elements().Where(x => x.Name == "device" || x.Name == "hub"))
                    ((UsbHub)d).devices.Add(Build(d, x, ++child));
            }
            return d;
        }
    }
}
