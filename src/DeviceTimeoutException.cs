/*
 * Thrown by SerialInterface.HandleError for one specific device error reply.
 */
using System;

namespace DotS {
    public class DeviceTimeoutException : Exception { }
}
