/*
 * Carries the product code whose definition file could not be found while building a Device.
 */
using System;

namespace DotS {
    public class DeviceTypeMissingException : Exception {
        private readonly byte type;
        public byte Type { get { return type; } }

        public DeviceTypeMissingException( byte type ) {
            this.type = type;
        }
    }
}
