/*
 * Holds the device currently shown and its address, raising AddressChanged and DeviceChanged when
 * either changes. It also supplies the text for the info fields, which reads "Unknown" while no
 * device is loaded. DeviceDisplay switches devices with LoadDevice and clears them with
 * Disconnect; in both cases the address event fires before the device event.
 */
using System;

namespace DotS {
    class DeviceDisplayBase {
        public static readonly byte DEVICE_ADDRESS_NONE = 64;

        private byte address = DEVICE_ADDRESS_NONE;
        public byte Address {
            get { return address; }
            // Fires only on an actual change, so loading the same address again raises no
            // AddressChanged.
            protected set {
                if ( address != value ) {
                    address = value;
                    if ( AddressChanged != null ) {
                        AddressChanged( address );
                    }
                }
            }
        }
        public string CatalogListing {
            get {
                if ( device == null ) {
                    return "Unknown";
                }

                return device.CatalogListing;
            }
        }
        public string Faults {
            get {
                if ( device == null ) {
                    return "Unknown";
                }

                return device.Faults;
            }
        }
        public string ProductCode {
            get {
                if ( device == null ) {
                    return "Unknown";
                }

                return device.Type.ToString();
            }
        }
        public string SoftwareVersion {
            get {
                if ( device == null ) {
                    return "Unknown";
                }

                return device.SoftwareVersion;
            }
        }
        public string Warnings {
            get {
                if ( device == null ) {
                    return "Unknown";
                }

                return device.Warnings;
            }
        }

        public event Event<byte> AddressChanged;
        public event Event<Device> DeviceChanged;

        private Device device;
        protected Device Device {
            get { return device; }
            set { 
                // Compared by reference, so a freshly built Device for the same address still
                // raises DeviceChanged.
                if ( device != value ) {
                    device = value;
                    if ( DeviceChanged != null ) {
                        DeviceChanged( device );
                    }
                }
            }
        }
    }

    class DeviceDisplay : DeviceDisplayBase {
        public DeviceDisplay() {
        }

        public void Disconnect() {
            // AddressChanged handlers run while Device still holds the old device.
            Address = DEVICE_ADDRESS_NONE;
            Device = null;
        }

        public void LoadDevice( SerialInterface port, byte address ) {
            // The Device is built before any state changes. If its constructor throws, for example
            // DeviceTypeMissingException, the previous address and device stay in place.
            Device device = new Device( port, address );
            Address = address;
            Device = device;
        }
    }
}
