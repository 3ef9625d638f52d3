/*
 * Adds a numeric input to one table row for an integer property, limits it to the property's
 * minimum and maximum, and reports its value as text through WriteValue.
 */
using System.Windows.Forms;

namespace DotS {
    public class IntPropertyRow : PropertyRow {

        private NumericUpDown writeBox;

        public override string WriteValue {
            get {
                return writeBox.Value.ToString();
            }
        }

        public IntPropertyRow(TableLayoutPanel table, IntProperty property, int row) :
            base(table, property, row) {
            writeBox = new NumericUpDown();
            writeBox.Dock = DockStyle.Fill;
            writeBox.Maximum = property.Maximum;
            writeBox.Minimum = property.Minimum;
            // Assigned after the bounds, since NumericUpDown rejects a Value outside Minimum to
            // Maximum.
            writeBox.Value = property.NumericValue;

            writeBox.Parent = table;
            if (property.Access == PropertyAccess.READ_ONLY) {
                writeBox.Enabled = false;
            }

            table.SetRow(writeBox, row);
            table.SetColumn(writeBox, WRITE_VALUE_COLUMN);
        }
    }
}
