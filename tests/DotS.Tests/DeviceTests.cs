/*
 * Drives device loading and property writes through the window and through Device directly,
 * against a StandIn process started with one or more --device options. LoadedForm connects a
 * window and loads one address. Cell reaches by column and row into the TableLayoutPanel that
 * PropertyTable puts first in propertyPanel, so the tests depend on that layout. The tests cover
 * the labels and shown values after a load, Single and All writes, reset to defaults, the property
 * types built from the definition file, and the refusal of a missing type and of a silent address.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DotS.Tests {
    public class DeviceTests {
        private static dotSForm LoadedForm( StandIn standIn, int address ) {
            dotSForm form = standIn.ConnectedForm();
            Load( form, address );
            return form;
        }

        private static void Load( dotSForm form, int address ) {
            // Setting the box and clicking Load goes through loadButton_Click, so a failed load
            // shows a message box instead of throwing.
            StandIn.Find<NumericUpDown>( form, "addressBox" ).Value = address;
            StandIn.Find<Button>( form, "loadButton" ).PerformClick();
        }

        /// <summary>
        /// The control in a column of PropertyTable: 3 the shown value, 4 the new value, 5 Single,
        /// 6 All.
        /// </summary>
        private static T Cell<T>( dotSForm form, int column, int row ) where T : Control {
            // The table is taken as the panel's first control; after a disconnect the panel has no
            // controls at all.
            Control table = StandIn.Find<Panel>( form, "propertyPanel" ).Controls[0];
            return (T)( (TableLayoutPanel)table ).GetControlFromPosition( column, row );
        }

        [Fact]
        public void LoadShowsIdentityAndProperties() {
            using ( StandIn standIn = new StandIn( "--device 3:1 --version 2.1" ) )
            using ( dotSForm form = LoadedForm( standIn, 3 ) ) {
                Assert.Equal( "Address: 3", StandIn.Find<Label>( form, "addressLabel" ).Text );
                Assert.Equal( "Product code: 1", StandIn.Find<Label>( form, "productCodeLabel" ).Text );
                Assert.Equal( "Catalog listing: DOTS-1", StandIn.Find<Label>( form, "catalogListingLabel" ).Text );
                Assert.Equal( "Software version: 2.1", StandIn.Find<Label>( form, "deviceVersionLabel" ).Text );
                Assert.Equal( "Warnings: 0", StandIn.Find<Label>( form, "warningsLabel" ).Text );
                Assert.Equal( "Faults: 0", StandIn.Find<Label>( form, "faultsLabel" ).Text );
                Assert.Equal( "Speed", Cell<Label>( form, 1, 0 ).Text );
                // Rows 0 to 3 hold the first four properties; their shown values start as 0, 0, 0
                // and Off.
                Assert.Equal( new[] { "0", "0", "0", "Off" }, new[] { 0, 1, 2, 3 }.Select( row => Cell<Label>( form, 3, row ).Text ) );

                StandIn.Find<Button>( form, "disconnectButton" ).PerformClick();
                Assert.Equal( "Product code: Unknown", StandIn.Find<Label>( form, "productCodeLabel" ).Text );
                Assert.Empty( StandIn.Find<Panel>( form, "propertyPanel" ).Controls );
            }
        }

        [Fact]
        public void SingleWritesTheDevice() {
            using ( StandIn standIn = new StandIn( "--device 3:1" ) )
            using ( dotSForm form = LoadedForm( standIn, 3 ) ) {
                // Row 1 is the binary property: 5 is written and shown as 101, its binary form.
                Cell<NumericUpDown>( form, 4, 1 ).Value = 5;
                Cell<Button>( form, 5, 1 ).PerformClick();
                Assert.Equal( "101", Cell<Label>( form, 3, 1 ).Text );

                // Loading the same address again reads the value back from the device, which shows
                // the write reached it and not only the label.
                Load( form, 3 );
                Assert.Equal( "101", Cell<Label>( form, 3, 1 ).Text );
            }

            // Text too large for a float gives back the current value, as unparsable text does.
            TableLayoutPanel table = new TableLayoutPanel();
            // The row is built on a bare table with no form or device; column 4 holds the
            // new-value text that WriteValue reads.
            FloatPropertyRow row = new FloatPropertyRow( table, new FloatProperty( 3, "Current", "", PropertyAccess.READ_WRITE, 1.5f, 0f, 20f ), 0 );
            table.GetControlFromPosition( 4, 0 ).Text = "1e40";
            Assert.Equal( "1.5", row.WriteValue );
        }

        [Fact]
        public void AllWritesEveryDevice() {
            using ( StandIn standIn = new StandIn( "--device 3:1 --device 5:1" ) )
            using ( dotSForm form = LoadedForm( standIn, 3 ) ) {
                // All on the device at address 3 writes 42 to row 0; loading address 5 then shows
                // that the value reached the second device too.
                Cell<NumericUpDown>( form, 4, 0 ).Value = 42;
                Cell<Button>( form, 6, 0 ).PerformClick();

                Load( form, 5 );
                Assert.Equal( "42", Cell<Label>( form, 3, 0 ).Text );
            }
        }

        [Fact]
        public void ResetBringsBackTheDefaults() {
            using ( StandIn standIn = new StandIn( "--device 3:1" ) )
            using ( dotSForm form = LoadedForm( standIn, 3 ) ) {
                // Index 2 of Off, Manual and Auto is Auto; Single writes it, and Reset brings the
                // shown value back to Off.
                Cell<ComboBox>( form, 4, 3 ).SelectedIndex = 2;
                Cell<Button>( form, 5, 3 ).PerformClick();
                Assert.Equal( "Auto", Cell<Label>( form, 3, 3 ).Text );

                StandIn.Find<Button>( form, "resetButton" ).PerformClick();
                Assert.Equal( "Off", Cell<Label>( form, 3, 3 ).Text );
            }
        }

        [Fact]
        public void DefinitionFileGivesEachPropertyType() {
            using ( StandIn standIn = new StandIn( "--device 3:1" ) ) {
                SerialInterface serialInterface = StandIn.Open( standIn.Port );
                Device device = new Device( serialInterface, 3 );

                // Property 0 is an int from 0 to 1000, 1 is binary with maximum 255, 2 is a
                // read-only float with maximum 20, and 3 is a read-write enum.
                IntProperty speed = Assert.IsType<IntProperty>( device.GetProperty( 0 ) );
                Assert.Equal( new[] { 0, 1000 }, new[] { speed.Minimum, speed.Maximum } );
                Assert.Equal( 255, Assert.IsType<BinaryProperty>( device.GetProperty( 1 ) ).Maximum );
                FloatProperty current = Assert.IsType<FloatProperty>( device.GetProperty( 2 ) );
                Assert.Equal( 20f, current.Maximum );
                Assert.Equal( PropertyAccess.READ_ONLY, current.Access );
                EnumProperty mode = Assert.IsType<EnumProperty>( device.GetProperty( 3 ) );
                Assert.Equal( new[] { "Off", "Manual", "Auto" }, mode.GetOptions() );
                Assert.Equal( PropertyAccess.READ_WRITE, mode.Access );
                // Index 3 is past the three options 0 to 2, so the setter throws and the value
                // stays Off.
                Assert.Throws<IndexOutOfRangeException>( () => mode.Value = "3" );
                Assert.Equal( "Off", mode.TextValue );
                serialInterface.Dispose();
            }
        }

        [Fact]
        public void MissingTypeMissingDeviceAndReadOnlyWritesAreRefused() {
            using ( StandIn standIn = new StandIn( "--device 3:1 --device 4:9" ) ) {
                SerialInterface serialInterface = StandIn.Open( standIn.Port );

                // The device at address 4 reports type 9, which has no definition file, and the
                // exception carries that type.
                Assert.Equal( 9, Assert.Throws<DeviceTypeMissingException>( () => new Device( serialInterface, 4 ) ).Type );
                // No device was started at address 6, so the load times out.
                Assert.Throws<DeviceTimeoutException>( () => new Device( serialInterface, 6 ) );
                Device device = new Device( serialInterface, 3 );
                Assert.Throws<WriteToReadonlyPropertyException>( () => device.WriteProperty( 3, "1.5" ) );
                serialInterface.Dispose();
            }
        }
    }
}
