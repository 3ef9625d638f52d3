/*
 * Lays out a Device's properties as a fixed-height, seven-column table on a parent control and
 * wires each row's write events to the device. Row i shows device property i, so the row index
 * carried by events indexes both the rows array and the device's list. The parent must be a
 * ScrollableControl, since the button column widths follow its vertical scroll bar.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DotS {
    public class PropertyTable {
        private static readonly int COLUMN_COUNT = 7;
        private static readonly int ROW_HEIGHT = 25;

        private FastTableLayoutPanel table;
        private Control parent;
        private PropertyRow[] rows;
        private Device device;

        public PropertyTable( Control parent, Device device ) {
            this.device = device;
            this.parent = parent;

            table = new FastTableLayoutPanel();
            table.RowCount = device.PropertyCount;
            table.ColumnCount = COLUMN_COUNT;
            table.Dock = DockStyle.Top;
            table.Parent = parent;
            table.Location = new Point( 0, 0 );
            table.BackColor = Color.White;
            table.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
            // Allows one pixel per border line. With 4 properties the height is 1 + 4 × 26 = 105
            // pixels: one top border plus each row and the line below it.
            table.Height = 1 + device.PropertyCount * ( ROW_HEIGHT + 1 );
            table.Resize += new EventHandler( table_Resize );

            table.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 30 ) );  // Index
            table.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 130 ) ); // Name
            table.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100 ) );  // Description
            table.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 100 ) ); // Current
            table.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 100 ) ); // New
            table.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 60 ) );  // Button 1
            table.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 60 ) );  // Button 2

            rows = new PropertyRow[device.PropertyCount];
            // Cleared so that only the one absolute style per property, added below, exists.
            table.RowStyles.Clear();



            // Populate property table

            device.UpdatePropertyValues();


            // Values were re-read just above, since each row copies its initial value from the
            // property as it is built.
            for ( int i = 0; i < device.PropertyCount; i++ ) {

                table.RowStyles.Add( new RowStyle( SizeType.Absolute, ROW_HEIGHT ) );

                Property property = device.GetProperty( i );
                switch ( property.Type ) {
                    case PropertyType.INT:
                        rows[i] = new IntPropertyRow( table, property as IntProperty, i );
                        break;

                    case PropertyType.BINARY:
                        rows[i] = new BinaryPropertyRow( table, property as BinaryProperty, i );
                        break;

                    case PropertyType.FLOAT:
                        rows[i] = new FloatPropertyRow( table, property as FloatProperty, i );
                        break;

                    case PropertyType.ENUM:
                        rows[i] = new EnumPropertyRow( table, property as EnumProperty, i );
                        break;

                }

                rows[i].ChangeProperty += new Event<int, string>( WriteProperty );
                rows[i].ChangePropertyAll += new Event<int, string>( WritePropertyAll );
            }

            CheckScrollBar();
        }

        private void table_Resize( object sender, EventArgs e ) {
            CheckScrollBar();
        }

        public void CheckScrollBar() {
            // Narrows the two button columns while the parent shows a vertical scroll bar; this
            // reruns on every table resize.
            if ( ( (ScrollableControl)parent ).VerticalScroll.Visible ) {
                table.ColumnStyles[5].Width = 50;
                table.ColumnStyles[6].Width = 50;
            } else {
                table.ColumnStyles[5].Width = 59;
                table.ColumnStyles[6].Width = 58;
            }
        }

        public void ResetToDefaults() {
            device.ResetToDefaults();
            // Re-read after the reset because UpdateValue only copies stored values into the
            // labels.
            device.UpdatePropertyValues();

            foreach ( PropertyRow row in rows ) {
                row.UpdateValue();
            }
        }

        /// <summary>
        /// Only a successful write updates the row. On either timeout type the shown value stays as
        /// it was, and other errors such as WriteToReadonlyPropertyException propagate to the
        /// button click.
        /// </summary>
        public void WriteProperty( int row, string value ) {
            try {
                device.WriteProperty( rows[row].Property.Number, value );
            } catch ( TimeoutException ) {
                return;
            } catch ( DeviceTimeoutException ) {
                return;
            }

            rows[row].ChangeReadValue( value );
        }

        /// <summary>
        /// The broadcast reaches every device, but only this table's row, for the device shown, is
        /// updated.
        /// </summary>
        public void WritePropertyAll( int row, string value ) {
            try {
                device.WritePropertyAll( rows[row].Property.Number, value );
            } catch ( TimeoutException ) {
                return;
            } catch ( DeviceTimeoutException ) {
                return;
            }

            rows[row].ChangeReadValue( value );
        }

        public void Dispose() {
            table.Dispose();
        }
    }
}
