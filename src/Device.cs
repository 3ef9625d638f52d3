/*
 * Represents one device on a serial line at a fixed address. The constructor reads the device's
 * identity properties through the SerialInterface. It then loads the definition file for the
 * device's type into a list of Property objects and fills in their values from the device. Callers
 * such as PropertyTable get properties by index, refresh them with UpdatePropertyValues, and write
 * or reset through the same SerialInterface. That interface must already be connected when the
 * Device is constructed.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DotS {
    public class Device {
        /// <summary>
        /// Property numbers queried on every device before the definition file is loaded. Of these,
        /// only the product code must answer; the other three fall back when the device raises
        /// InvalidPropertyException.
        /// </summary>
        private static readonly byte PROP_PRODUCT_CODE = 0;
        private static readonly byte PROP_CATALOG_LISTING = 10;
        private static readonly byte PROP_SOFTWARE_VERSION = 11;
        private static readonly byte PROP_WARNINGS_AND_FAULTS = 7;

        private static readonly byte ACTION_RESET = 40;

        private SerialInterface serialPort;

        private byte address;
        public byte Address {
            get { return address; }
        }
        
        private string catalogListing;
        public string CatalogListing {
            get { return catalogListing; }
        }

        /// <summary>
        /// Filled once in the constructor, in definition-file line order, so index i here is also
        /// row i in PropertyTable.
        /// </summary>
        private List<Property> propertyList = new List<Property>();
        public int PropertyCount {
            get { return propertyList.Count; }
        }

        private string faults;
        public string Faults {
            get { return faults; }
        }

        private string softwareVersion;
        public string SoftwareVersion {
            get { return softwareVersion; }
        }

        private byte type;
        public byte Type {
            get { return type; }
        }

        private string warnings;
        public string Warnings {
            get { return warnings; }
        }

        public Device( SerialInterface serialPort, byte address ) {
            this.serialPort = serialPort;
            this.address = address;



            // Get basic device info

            type = byte.Parse( serialPort.ReadDeviceProperty( address, PROP_PRODUCT_CODE ) );
            
            // The product code above is read with no catch, so a missing or non-numeric reply
            // aborts construction. The reads below tolerate only InvalidPropertyException;
            // timeouts and other errors still propagate.
            try {
                // Trim('"') strips quote characters from both ends, so a quoted reply such as "X1"
                // becomes X1.
                catalogListing = serialPort.ReadDeviceProperty( address, PROP_CATALOG_LISTING ).Trim( '"' );
            } catch ( InvalidPropertyException ) {
                catalogListing = "Unknown";
            }

            try {
                softwareVersion = serialPort.ReadDeviceProperty( address, PROP_SOFTWARE_VERSION ).Trim( '"' );
            } catch ( InvalidPropertyException ) {
                softwareVersion = "Unknown";
            }

            try {
                // Split() with no arguments splits on whitespace. The first token becomes the
                // warnings text and the second the faults text.
                string[] warningsAndFaults = serialPort.ReadDeviceProperty( address, PROP_WARNINGS_AND_FAULTS ).Split();
                warnings = warningsAndFaults[0];
                faults = warningsAndFaults[1];
            } catch ( InvalidPropertyException ) {
                warnings = "No Data";
                faults = "No Data";
            }



            // Read property definition file

            StreamReader file;
            try {
                // The file is chosen by product code, relative to the working directory: type 12
                // opens device12.txt.
                file = new StreamReader( "device" + type.ToString() + ".txt" );
            } catch ( FileNotFoundException ) {
                throw new DeviceTypeMissingException( type );
            }

            // Closed once read, or when a line fails to parse.
            using ( file )
            while ( !file.EndOfStream ) {
                string line = file.ReadLine();
                // Each line holds comma-separated fields: number, name, description, ro or rw,
                // type, then either minimum and maximum or, for enum, the option names. A
                // description therefore cannot contain a comma.
                string[] fields = line.Split( ',' );

                // Remove whitespace
                for ( int i = 0; i < fields.Length; i++ ) {
                    fields[i] = fields[i].Trim();
                }


                // Read variables in the property definition file
                byte number = byte.Parse( fields[0] );
                string name = fields[1];
                string description = fields[2];
                PropertyAccess access = DecodePropertyAccess( fields[3] );
                PropertyType type = DecodePropertyType( fields[4] );

                switch ( type ) {
                    case PropertyType.INT:
                        int intMinimum = int.Parse( fields[5] );
                        int intMaximum = int.Parse( fields[6] );
                        // The value starts at the minimum and is replaced by UpdatePropertyValues
                        // at the end of the constructor.
                        propertyList.Add( new IntProperty( number, name, description, access, intMinimum, intMinimum, intMaximum ) );

                        break;

                    case PropertyType.BINARY:
                        int binMinimum = int.Parse( fields[5] );
                        int binMaximum = int.Parse( fields[6] );
                        propertyList.Add( new BinaryProperty( number, name, description, access, binMinimum, binMinimum, binMaximum ) );
                        break;

                    case PropertyType.FLOAT:
                        float floatMinimum = float.Parse( fields[5] );
                        float floatMaximum = float.Parse( fields[6] );
                        propertyList.Add( new FloatProperty( number, name, description, access, floatMinimum, floatMinimum, floatMaximum ) );
                        break;

                    case PropertyType.ENUM:
                        List<string> options = new List<string>();
                        // Every field from index 5 on is an option, so an enum line with three
                        // names yields options 0 to 2. The value starts at index 0.
                        for ( int i = 5; i < fields.Length; i++ ) {
                            options.Add( fields[i] );
                        }

                        propertyList.Add( new EnumProperty( number, name, description, access, 0, options ) );
                        break;

                }
            }

            // Runs last because it needs the complete list; it reads each defined property's real
            // value from the device.
            UpdatePropertyValues();
        }

        /// <summary>
        /// Matches exact lowercase text only; anything else, including an empty field, throws a
        /// plain Exception that aborts the constructor.
        /// </summary>
        private PropertyAccess DecodePropertyAccess( string stringIn ) {
            switch ( stringIn ) {
                case "ro":
                    return PropertyAccess.READ_ONLY;
                case "rw":
                    return PropertyAccess.READ_WRITE;
            }

            throw new Exception( "Error reading device file: Unknown property access" );
        }

        private PropertyType DecodePropertyType( string stringIn ) {
            switch ( stringIn ) {
                case "enum":
                    return PropertyType.ENUM;
                case "int":
                    return PropertyType.INT;
                case "binary":
                    return PropertyType.BINARY;
                case "float":
                    return PropertyType.FLOAT;
            }

            throw new Exception( "Error reading device file: Unknown property type" );
        }

        public Property GetProperty( int index ) {
            return propertyList[index];
        }

        public void ResetToDefaults() {
            serialPort.PerformAction( address, ACTION_RESET );
        }

        /// <summary>
        /// Reads properties in list order. A DeviceTimeoutException skips just that property, while
        /// a serial TimeoutException stops the loop and leaves the remaining properties with their
        /// previous values. Other errors, including a reply the Value setter cannot parse,
        /// propagate.
        /// </summary>
        public void UpdatePropertyValues() {
            for ( int i = 0; i < PropertyCount; i++ ) {
                try {
                    propertyList[i].Value = serialPort.ReadDeviceProperty( address, propertyList[i].Number );
                } catch ( DeviceTimeoutException ) {
                    continue;
                } catch ( TimeoutException ) {
                    break;
                }  
            }
        }

        /// <summary>
        /// Sends the text as given and leaves propertyList unchanged; the caller updates the stored
        /// value.
        /// </summary>
        public void WriteProperty( byte property, string value ) {
            serialPort.WriteDeviceProperty( address, property, value );
        }

        /// <summary>
        /// Addresses every device on the line, not only this one, and does not change stored
        /// values.
        /// </summary>
        public void WritePropertyAll( byte property, string value ) {
            serialPort.WriteBroadcastProperty( property, value );
        }
    }
}
