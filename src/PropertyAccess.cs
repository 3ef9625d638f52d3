/*
 * Models device properties. Property holds the fixed definition from a device file, and each
 * subclass stores a typed current value. Value is the text exchanged with the device, and
 * TextValue is the text shown in the table. The setters do not check Minimum or Maximum; range
 * limits are applied by the row controls.
 */
using System;

namespace DotS {
    public abstract class Property {
        private byte number;
        private string name;
        private string description;
        private PropertyAccess access;

        public PropertyAccess Access { get { return access; } }
        public string Description { get { return description; } }
        public string Name { get { return name; } }
        public byte Number { get { return number; } }
        public abstract PropertyType Type { get; }
        /// <summary>
        /// Set by Device.UpdatePropertyValues with the raw reply and by PropertyRow.ChangeReadValue
        /// after a write.
        /// </summary>
        public abstract string Value { get; set; }
        public abstract string TextValue { get; }

        public Property( byte number, string name, string description, PropertyAccess access ) {
            this.number = number;
            this.name = name;
            this.description = description;
            this.access = access;
        }
    }

    public class BinaryProperty : Property {
        private int current;
        private int maximum;
        private int minimum;

        public int Maximum { get { return maximum; } }
        public int Minimum { get { return minimum; } }

        public override PropertyType Type { get { return PropertyType.BINARY; } }
        public override string TextValue { get { return Convert.ToString( current, 2 ); } }
        /// <summary>
        /// Value is base-2 text in both directions: current 5 reads as "101", and setting "110"
        /// stores 6. Any character other than 0 or 1 makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public override string Value {
            get { return Convert.ToString( current, 2 ); }
            set { current = Convert.ToInt32( value, 2 ); }
        }
        /// <summary>
        /// Used by BinaryPropertyRow to seed its NumericUpDown.
        /// </summary>
        public int NumericValue { get { return current; } }

        public BinaryProperty( byte number, string name, string description, PropertyAccess type, int current,
                               int minimum, int maximum )
            : base( number, name, description, type ) {
            this.current = current;
            this.minimum = minimum;
            this.maximum = maximum;
        }
    }

    public class FloatProperty : Property {
        private float current;
        private float maximum;
        private float minimum;

        public float Maximum { get { return maximum; } }
        public float Minimum { get { return minimum; } }

        public override PropertyType Type { get { return PropertyType.FLOAT; } }
        public override string TextValue { get { return current.ToString(); } }
        /// <summary>
        /// float.Parse and ToString use the current culture, so the decimal separator follows the
        /// machine's settings.
        /// </summary>
        public override string Value {
            get { return current.ToString(); }
            set { current = float.Parse( value ); }
        }
        public float NumericValue { get { return current; } }

        public FloatProperty( byte number, string name, string description, PropertyAccess type, float current,
                              float minimum, float maximum )
            : base( number, name, description, type ) {
            this.current = current;
            this.minimum = minimum;
            this.maximum = maximum;
        }
    }
}
