namespace NativeUsbLib {
    using System.Management;
    using System.Runtime.CompilerServices;


}
