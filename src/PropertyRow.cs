/*
 * Builds one row of controls per property inside a TableLayoutPanel: labels for number, name,
 * description and current value, a type-specific input in the write-value column, and Single and
 * All buttons. Clicking a button raises ChangeProperty or ChangePropertyAll with the row index and
 * the text from WriteValue. The listener performs the write and, on success, calls ChangeReadValue
 * so the stored value and label follow. Read-only properties get every input disabled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace DotS {
    public abstract class PropertyRow {
        /// <summary>
        /// Column indexes into the seven-column table that PropertyTable sets up; they must match
        /// the order of its ColumnStyles.
        /// </summary>
        protected static readonly int NUMBER_COLUMN = 0;
        protected static readonly int NAME_COLUMN = 1;
        protected static readonly int DESCRIPTION_COLUMN = 2;
        protected static readonly int READ_VALUE_COLUMN = 3;
        protected static readonly int WRITE_VALUE_COLUMN = 4;
        protected static readonly int WRITE_COLUMN = 5;
        protected static readonly int WRITE_ALL_COLUMN = 6;

        public event Event<int, string> ChangeProperty;
        public event Event<int, string> ChangePropertyAll;

        /// <summary>
        /// Row index in the table, passed back in events so the listener can find this row.
        /// </summary>
        private int row;
        private Label numberLabel;
        private Label nameLabel;
        private Label descriptionLabel;
        private Label readValueLabel;
        private Button writeButton;
        private Button writeAllButton;

        private Property property;
        public Property Property { get { return property; } }

        public abstract string WriteValue { get; }

        public PropertyRow( TableLayoutPanel table, Property property, int row ) {
            this.property = property;
            this.row = row;

            numberLabel = CreateTableLabel( table, NUMBER_COLUMN, row, true );
            numberLabel.Text = property.Number.ToString();

            nameLabel = CreateTableLabel( table, NAME_COLUMN, row, false );
            nameLabel.Text = property.Name;

            descriptionLabel = CreateTableLabel( table, DESCRIPTION_COLUMN, row, false );
            descriptionLabel.Text = property.Description;

            readValueLabel = CreateTableLabel( table, READ_VALUE_COLUMN, row, true );
            // TextValue is read once here; later changes appear only through ChangeReadValue or
            // UpdateValue.
            readValueLabel.Text = property.TextValue;

            writeButton = new Button();
            writeButton.Dock = DockStyle.Fill;
            // Setting Parent adds the control to the table before SetRow and SetColumn place it.
            writeButton.Parent = table;
            writeButton.Text = "Single";
            writeButton.Click += new EventHandler( WriteNewValue );

            writeAllButton = new Button();
            writeAllButton.Dock = DockStyle.Fill;
            writeAllButton.Parent = table;
            writeAllButton.Text = "All";
            writeAllButton.Click += new EventHandler( WriteAllNewValue );

            if ( property.Access == PropertyAccess.READ_ONLY ) {
                writeButton.Enabled = false;
                writeAllButton.Enabled = false;
            }

            table.SetRow( writeButton, row );
            table.SetColumn( writeButton, WRITE_COLUMN );

            table.SetRow( writeAllButton, row );
            table.SetColumn( writeAllButton, WRITE_ALL_COLUMN );
        }

        /// <summary>
        /// Receives the value just written, which must be in the form the property's Value setter
        /// parses; subclasses may convert it first.
        /// </summary>
        public virtual void ChangeReadValue( string value ) {
            property.Value = value;
            readValueLabel.Text = property.TextValue;
        }

        private Label CreateTableLabel( TableLayoutPanel table, int column, int row, bool centerAlign ) {
            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.TextAlign = centerAlign ? ContentAlignment.MiddleCenter : ContentAlignment.MiddleLeft;
            label.Parent = table;

            table.SetRow( label, row );
            table.SetColumn( label, column );
            return label;
        }

        /// <summary>
        /// Refreshes the label from the stored value without changing it, for use after the Device
        /// has re-read its properties.
        /// </summary>
        public void UpdateValue() {
            readValueLabel.Text = property.TextValue;
        }

        public void WriteNewValue( object sender, EventArgs args ) {
            if ( ChangeProperty != null ) {
                // WriteValue is evaluated here, at click time, which is when FloatPropertyRow may
                // reset its text box.
                ChangeProperty( row, WriteValue );
            }
        }

        public void WriteAllNewValue( object sender, EventArgs args ) {
            if ( ChangePropertyAll != null ) {
                ChangePropertyAll( row, WriteValue );
            }
        }
    }

    public class EnumPropertyRow : PropertyRow {
        ComboBox writeBox;

        public override string WriteValue {
            get {
                // Sends the selected index, not the option text; with nothing selected this would
                // be -1.
                return writeBox.SelectedIndex.ToString();
            }
        }

        public EnumPropertyRow( TableLayoutPanel table, EnumProperty property, int row )
            : base( table, property, row ) {
            writeBox = new ComboBox();
            writeBox.Dock = DockStyle.Fill;
            writeBox.DropDownStyle = ComboBoxStyle.DropDownList;
            writeBox.Parent = table;

            List<string> options = property.GetOptions();

            foreach ( string option in options ) {
                writeBox.Items.Add( option );
            }

            // Expects the property's Value to be an index number; an index outside the item count
            // throws ArgumentOutOfRangeException.
            writeBox.SelectedIndex = int.Parse( property.Value );

            if ( property.Access == PropertyAccess.READ_ONLY ) {
                writeBox.Enabled = false;
            }

            table.SetRow( writeBox, row );
            table.SetColumn( writeBox, WRITE_VALUE_COLUMN );
        }
    }

    public class BinaryPropertyRow : PropertyRow {
        NumericUpDown writeBox;

        public override string WriteValue {
            get {
                // NumericUpDown.Value is a decimal, so the device receives decimal text such as
                // "5", not binary.
                return writeBox.Value.ToString();
            }
        }

        public BinaryPropertyRow( TableLayoutPanel table, BinaryProperty property, int row )
            : base( table, property, row ) {
            writeBox = new NumericUpDown();
            writeBox.Dock = DockStyle.Fill;
            writeBox.Maximum = property.Maximum;
            writeBox.Minimum = property.Minimum;
            // The stored value must lie within Minimum and Maximum, or NumericUpDown throws
            // ArgumentOutOfRangeException.
            writeBox.Value = property.NumericValue;
            writeBox.Parent = table;

            if ( property.Access == PropertyAccess.READ_ONLY ) {
                writeBox.Enabled = false;
            }

            table.SetRow( writeBox, row );
            table.SetColumn( writeBox, WRITE_VALUE_COLUMN );
        }

        /// <summary>
        /// Turns the decimal text sent to the device back into binary text for
        /// BinaryProperty.Value: "5" becomes "101", which the setter stores as 5.
        /// </summary>
        public override void ChangeReadValue( string value ) {
            base.ChangeReadValue( Convert.ToString( Convert.ToInt32( value ), 2 ) );
        }
    }

    public class FloatPropertyRow : PropertyRow {
        TextBox writeBox;

        /// <summary>
        /// Has a side effect. Text that does not parse, or lies outside Minimum to Maximum, is
        /// replaced in the box by the stored value, and that stored value is returned, so the write
        /// resends the current value. With range 0 to 10 and stored "3.5", typing "12" restores
        /// "3.5" and sends "3.5".
        /// </summary>
        public override string WriteValue {
            get {
                string text = writeBox.Text;
                float val;

                try {
                    val = float.Parse( text );                  
                } catch ( Exception e ) when ( e is FormatException || e is OverflowException ) {
                    writeBox.Text = Property.Value;
                    return Property.Value;
                }

                // Bounds are inclusive: with maximum 10, "10" is accepted.
                if ( val <= ( Property as FloatProperty ).Maximum && val >= ( Property as FloatProperty ).Minimum ) {
                    return val.ToString();
                } else {
                    writeBox.Text = Property.Value;
                    return Property.Value;
                }
            }
        }

        public FloatPropertyRow( TableLayoutPanel table, FloatProperty property, int row )
            : base( table, property, row ) {
            writeBox = new TextBox();
            writeBox.Dock = DockStyle.Fill;
            writeBox.Text = property.Value;
            writeBox.Parent = table;

            if ( property.Access == PropertyAccess.READ_ONLY ) {
                writeBox.Enabled = false;
            }

            table.SetRow( writeBox, row );
            table.SetColumn( writeBox, WRITE_VALUE_COLUMN );
        }
    }
}
