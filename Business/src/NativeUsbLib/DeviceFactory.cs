namespace NativeUsbLib {
    using System;
    using System.Linq;
    using System.Management;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;


    public static class DeviceFactory {

        /// <summary>
        /// cria o device com as informações passadas por parametro
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="portCount"></param>
        /// <param name="devicePath"></param>
        /// <returns></returns>
        public static Device BuildDevice( Device parent, int portCount, string devicePath ) {

            IntPtr hubHandle = System.IntPtr.Zero;
            Device returnNode = null;
            int nBytes = -1;
            int nBytesReturned = -1;

            bool failure = true;

            hubHandle = UsbApi.CreateFile( devicePath, UsbApi.GENERIC_WRITE, UsbApi.FILE_SHARE_WRITE, IntPtr.Zero, UsbApi.OPEN_EXISTING, 0, IntPtr.Zero );

            // -1 is INVALID_HANDLE_VALUE. On that path nothing is allocated or closed.
            if( hubHandle.ToInt32() != -1 ) {

                nBytes = Marshal.SizeOf( typeof( UsbApi.USB_NODE_CONNECTION_INFORMATION_EX ) );
                IntPtr ptrNodeInformation = Marshal.AllocHGlobal( nBytes );

                // Setup ioctl call to get info for this port
                UsbApi.USB_NODE_CONNECTION_INFORMATION_EX nodeConnection = new UsbApi.USB_NODE_CONNECTION_INFORMATION_EX();
                // portCount is the port index queried on this hub.
                nodeConnection.ConnectionIndex = portCount;

                // Transform structure into a pointer
                Marshal.StructureToPtr( nodeConnection, ptrNodeInformation, true );

                // Query the structure
                if( UsbApi.DeviceIoControl( hubHandle, UsbApi.IOCTL_USB_GET_NODE_CONNECTION_INFORMATION_EX, ptrNodeInformation, nBytes, ptrNodeInformation, nBytes, out nBytesReturned, IntPtr.Zero ) ) {

                    // Get the structure back from ptr
                    nodeConnection = (UsbApi.USB_NODE_CONNECTION_INFORMATION_EX)Marshal.PtrToStructure( ptrNodeInformation, typeof( UsbApi.USB_NODE_CONNECTION_INFORMATION_EX ) );

                    failure = nodeConnection.ConnectionStatus == UsbApi.USB_CONNECTION_STATUS.DeviceConnected ? false : true;
                }

                if( failure == false ) {

                    if( nodeConnection.DeviceDescriptor.bDeviceClass == UsbApi.UsbDeviceClass.HubDevice ) {

                        // Reuse information

                        // Allocate space to hold the external hub name
                        nBytes = Marshal.SizeOf( typeof( UsbApi.USB_NODE_CONNECTION_NAME ) );
                        // Freed before reallocating, because the single FreeHGlobal at the end
                        // releases only the current buffer.
                        Marshal.FreeHGlobal( ptrNodeInformation );
                        ptrNodeInformation = Marshal.AllocHGlobal( nBytes );

                        // Set error fail if next IOCTL fails
                        nBytesReturned = -1;

                        // Structure used
                        UsbApi.USB_NODE_CONNECTION_NAME nodeSubHubName = new UsbApi.USB_NODE_CONNECTION_NAME();

                        Marshal.StructureToPtr( nodeConnection, ptrNodeInformation, true );

                        // Get the Device Name (actually the symbolic link name)
                        if( UsbApi.DeviceIoControl( hubHandle, UsbApi.IOCTL_USB_GET_NODE_CONNECTION_NAME, ptrNodeInformation, nBytes, ptrNodeInformation, nBytes, out nBytesReturned, System.IntPtr.Zero ) ) {

                            // Get the object from ptr
                            nodeSubHubName = (UsbApi.USB_NODE_CONNECTION_NAME)Marshal.PtrToStructure( ptrNodeInformation, typeof( UsbApi.USB_NODE_CONNECTION_NAME ) );

                            // Build out the full hub symbolic name
                            string hubSymName = @"\\?\" + nodeSubHubName.NodeName;


                            returnNode = new UsbHub( parent, nodeConnection.DeviceDescriptor, hubSymName );
                            returnNode.NodeConnectionInfo = nodeConnection;
                        }
                    }
                    else {

                        returnNode = new UsbDevice( parent, nodeConnection.DeviceDescriptor, portCount, devicePath );
                        returnNode.NodeConnectionInfo = nodeConnection;
                    }
                }
                else {
                    // failure stays true when the ioctl fails or the port reports no connected
                    // device.
                    returnNode = new UsbDevice( parent, null, portCount );
                    returnNode.NodeConnectionInfo = nodeConnection;
                }

                // Done with the ptr
                Marshal.FreeHGlobal( ptrNodeInformation );

                // Close the Hub
                UsbApi.CloseHandle( hubHandle );
            }
            return returnNode;
        }

    }
}
