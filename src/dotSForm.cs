/*
 * Builds the main window by hand: a port picker with connect and disconnect buttons, adapter name
 * and version labels, one check box per signal, an address picker with load and reset buttons, six
 * device labels and a scrolling panel that holds the property table. The constructor fills every
 * label from the current state of the adapter and the device display before it subscribes to their
 * change events. This keeps the window correct both at start and after each later event.
 * Connecting opens the serial port first and then the adapter. Disconnecting clears the adapter,
 * then the device display, then the port. UpdateControls runs again on every connect, disconnect
 * and device change, and enables only the controls that fit the current state.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;

namespace DotS {
    /// <summary>
    /// Main window: connects to the adapter through one serial port and shows what it reports.
    /// </summary>
    public class dotSForm : Form {
        /// <summary>
        /// Shared by the adapter, device loads and signal refreshes, and disposed with the window;
        /// both it and the adapter must report connected before the controls unlock.
        /// </summary>
        private SerialInterface serialInterface;
        private Adapter adapter;
        /// <summary>
        /// Created before the constructor body runs, so its Address and change events are ready
        /// when the constructor reads them and subscribes to them.
        /// </summary>
        private DeviceDisplay deviceDisplay = new DeviceDisplay();
        /// <summary>
        /// Null until a device is loaded; deviceDisplay_DeviceChanged disposes and replaces it, so
        /// the panel holds at most one table.
        /// </summary>
        private PropertyTable propertyTable;

        private ComboBox portBox;
        private Button connectButton;
        private Button disconnectButton;
        private Label nameLabel;
        private Label versionLabel;
        /// <summary>
        /// Indexed by the Signal value cast to int, both in the constructor and in
        /// adapter_UpstreamSignalUpdated.
        /// </summary>
        private CheckBox[] signalBoxes = new CheckBox[6];
        private Button refreshButton;
        private NumericUpDown addressBox;
        private Button loadButton;
        private Button resetButton;
        private Label addressLabel;
        private Label productCodeLabel;
        private Label catalogListingLabel;
        private Label deviceVersionLabel;
        private Label warningsLabel;
        private Label faultsLabel;
        private Panel propertyPanel;

        public dotSForm() {
            Text = "DotS";
            ClientSize = new Size( 800, 600 );

            serialInterface = new SerialInterface( 9600, Parity.None, 8, StopBits.One, 1000 );
            adapter = new Adapter( serialInterface );

            portBox = new ComboBox();
            portBox.Name = "portBox";
            // DropDown lets a port name be typed as well as picked; connectButton_Click reads
            // Text, not the selected item.
            portBox.DropDownStyle = ComboBoxStyle.DropDown;
            // The list is taken once, here; a port that appears later has to be typed in.
            portBox.Items.AddRange( SerialPort.GetPortNames() );
            portBox.SetBounds( 10, 10, 200, 25 );
            portBox.Parent = this;

            connectButton = CreateButton( "connectButton", "Connect", 220, 10, new EventHandler( connectButton_Click ) );
            disconnectButton = CreateButton( "disconnectButton", "Disconnect", 310, 10, new EventHandler( disconnectButton_Click ) );

            nameLabel = CreateLabel( "nameLabel", 10, 45 );
            versionLabel = CreateLabel( "versionLabel", 220, 45 );
            // Called directly so the labels show the adapter's current values before the change
            // events are hooked up below.
            adapter_NameChanged( adapter.Name );
            adapter_SoftwareVersionChanged( adapter.SoftwareVersion );

            foreach ( Signal signal in Enum.GetValues( typeof( Signal ) ) ) {
                CheckBox signalBox = new CheckBox();
                signalBox.Name = "signal" + signal.ToString();
                signalBox.Text = signal.ToString();
                signalBox.Tag = signal;
                // The box shows only what the adapter holds; a click asks the adapter to toggle.
                signalBox.AutoCheck = false;
                // RTS and FLT get no Click handler, so clicking them does nothing; the adapter
                // refuses to toggle these two, as the signal tests show.
                if ( signal != Signal.RTS && signal != Signal.FLT ) {
                    signalBox.Click += new EventHandler( signalBox_Click );
                }
                // Boxes sit in one row, 70 pixels apart by signal value: value 2 is placed at x =
                // 10 + 2 * 70 = 150.
                signalBox.SetBounds( 10 + (int)signal * 70, 75, 65, 25 );
                signalBox.Parent = this;
                signalBoxes[(int)signal] = signalBox;
            }
            refreshButton = CreateButton( "refreshButton", "Refresh", 430, 75, new EventHandler( refreshButton_Click ) );

            addressBox = new NumericUpDown();
            addressBox.Name = "addressBox";
            // DEVICE_ADDRESS_NONE itself can't be picked, only values below it; the lowest value
            // is the default minimum of zero.
            addressBox.Maximum = DeviceDisplay.DEVICE_ADDRESS_NONE - 1;
            addressBox.SetBounds( 10, 110, 60, 25 );
            addressBox.Parent = this;
            loadButton = CreateButton( "loadButton", "Load", 80, 110, new EventHandler( loadButton_Click ) );
            resetButton = CreateButton( "resetButton", "Reset to defaults", 170, 110, new EventHandler( resetButton_Click ) );
            resetButton.Width = 130;

            addressLabel = CreateLabel( "addressLabel", 10, 140 );
            productCodeLabel = CreateLabel( "productCodeLabel", 220, 140 );
            catalogListingLabel = CreateLabel( "catalogListingLabel", 430, 140 );
            deviceVersionLabel = CreateLabel( "deviceVersionLabel", 10, 165 );
            warningsLabel = CreateLabel( "warningsLabel", 220, 165 );
            faultsLabel = CreateLabel( "faultsLabel", 430, 165 );
            deviceDisplay_AddressChanged( deviceDisplay.Address );

            // PropertyTable needs a ScrollableControl parent.
            propertyPanel = new Panel();
            propertyPanel.Name = "propertyPanel";
            propertyPanel.AutoScroll = true;
            // The panel starts below the control rows at y = 195 and fills the rest of the client
            // area; the anchors keep it stretched when the window is resized.
            propertyPanel.SetBounds( 0, 195, ClientSize.Width, ClientSize.Height - 195 );
            propertyPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            propertyPanel.Parent = this;
            // Null fills the device labels from the empty device display and leaves the panel
            // without a table.
            deviceDisplay_DeviceChanged( null );

            // Subscribed only after every control exists, because each handler writes to those
            // controls.
            adapter.NameChanged += new Event<string>( adapter_NameChanged );
            adapter.SoftwareVersionChanged += new Event<string>( adapter_SoftwareVersionChanged );
            adapter.UpstreamSignalUpdated += new Event<Signal>( adapter_UpstreamSignalUpdated );
            adapter.Connected += new Event( adapter_Connected );
            // Both the adapter and the serial interface can report a disconnect, and either one
            // refreshes the enabled state.
            adapter.Disconnected += new Event( UpdateControls );
            deviceDisplay.AddressChanged += new Event<byte>( deviceDisplay_AddressChanged );
            deviceDisplay.DeviceChanged += new Event<Device>( deviceDisplay_DeviceChanged );
            serialInterface.Connected += new Event( UpdateControls );
            serialInterface.Disconnected += new Event( UpdateControls );

            UpdateControls();
        }

        /// <summary>
        /// All buttons get one 85 by 25 size; a caller that needs another width changes it
        /// afterwards, as the constructor does for the reset button.
        /// </summary>
        private Button CreateButton( string name, string text, int x, int y, EventHandler click ) {
            Button button = new Button();
            button.Name = name;
            button.Text = text;
            button.SetBounds( x, y, 85, 25 );
            button.Click += click;
            button.Parent = this;
            return button;
        }

        private Label CreateLabel( string name, int x, int y ) {
            Label label = new Label();
            label.Name = name;
            label.SetBounds( x, y, 200, 25 );
            label.Parent = this;
            return label;
        }

        private void adapter_NameChanged( string name ) {
            nameLabel.Text = "Adapter: " + name;
        }

        private void adapter_SoftwareVersionChanged( string version ) {
            versionLabel.Text = "Version: " + version;
        }

        private void adapter_UpstreamSignalUpdated( Signal signal ) {
            // The check state comes from the adapter's stored value, not from the event, so a box
            // changes only when the adapter reports it.
            signalBoxes[(int)signal].Checked = adapter.GetUpstreamSignal( signal );
        }

        /// <summary>
        /// Adapter.Connect reads the signal lines before it is connected and so fires no signal
        /// event; they are shown here instead.
        /// </summary>
        private void adapter_Connected() {
            foreach ( Signal signal in Enum.GetValues( typeof( Signal ) ) ) {
                adapter_UpstreamSignalUpdated( signal );
            }
            UpdateControls();
        }

        private void signalBox_Click( object sender, EventArgs e ) {
            // Tag holds the Signal set in the constructor; because AutoCheck is off, the box
            // changes only when the adapter then fires UpstreamSignalUpdated.
            adapter.ToggleUpstreamSignal( (Signal)( (Control)sender ).Tag );
        }

        private void refreshButton_Click( object sender, EventArgs e ) {
            // The boxes update through UpstreamSignalUpdated; the signal tests show a box cleared
            // by hand being checked again after this call.
            adapter.ReadUpstreamSignals( serialInterface );
        }

        private void deviceDisplay_AddressChanged( byte address ) {
            addressLabel.Text = "Address: " + address.ToString();
        }

        private void deviceDisplay_DeviceChanged( Device device ) {
            // The labels read from deviceDisplay and not from the device argument, so they also
            // show its values when device is null.
            productCodeLabel.Text = "Product code: " + deviceDisplay.ProductCode;
            catalogListingLabel.Text = "Catalog listing: " + deviceDisplay.CatalogListing;
            deviceVersionLabel.Text = "Software version: " + deviceDisplay.SoftwareVersion;
            warningsLabel.Text = "Warnings: " + deviceDisplay.Warnings;
            faultsLabel.Text = "Faults: " + deviceDisplay.Faults;

            // The old table is disposed before a new one is built, so the panel never holds two;
            // the tests find the panel empty after a disconnect.
            if ( propertyTable != null ) {
                propertyTable.Dispose();
                propertyTable = null;
            }
            if ( device != null ) {
                propertyTable = new PropertyTable( propertyPanel, device );
            }
            // Rerun here because the reset button depends on whether a table now exists.
            UpdateControls();
        }

        private void loadButton_Click( object sender, EventArgs e ) {
            try {
                // Only a missing definition file or a timeout is caught; any other error from the
                // load leaves this method.
                deviceDisplay.LoadDevice( serialInterface, (byte)addressBox.Value );
            } catch ( DeviceTypeMissingException ex ) {
                MessageBox.Show( this, "There is no definition file for device type " + ex.Type.ToString() + ".", "Load" );
            } catch ( Exception ex ) when ( ex is DeviceTimeoutException || ex is TimeoutException ) {
                MessageBox.Show( this, "No device answered at address " + addressBox.Value.ToString() + ".", "Load" );
            }
        }

        private void resetButton_Click( object sender, EventArgs e ) {
            propertyTable.ResetToDefaults();
        }

        private void connectButton_Click( object sender, EventArgs e ) {
            try {
                // The port is opened before the adapter handshake; if the handshake fails,
                // FailConnect closes the port again, so the window stays disconnected.
                serialInterface.Connect( portBox.Text );
                adapter.Connect();
            } catch ( AdapterUnsupportedException ex ) {
                FailConnect( "The adapter " + ex.Name + " is not supported." );
            } catch ( TimeoutException ) {
                FailConnect( "The adapter did not answer." );
            } catch ( Exception ex ) when ( ex is IOException || ex is ArgumentException || ex is UnauthorizedAccessException ) {
                FailConnect( ex.Message );
            }
        }

        private void FailConnect( string message ) {
            // Closing the port here also undoes the open in connectButton_Click when only the
            // adapter step failed.
            serialInterface.Disconnect();
            MessageBox.Show( this, message, "Connect" );
        }

        private void disconnectButton_Click( object sender, EventArgs e ) {
            // The port is closed last, after the adapter and device display are cleared; the tests
            // then find the name, version and product code labels back at Unknown and the property
            // panel empty.
            adapter.Disconnect();
            deviceDisplay.Disconnect();
            serialInterface.Disconnect();
        }

        /// <summary>
        /// Runs when the window closes, and closes the port and log.txt.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if ( disposing ) {
                // The serial interface is disposed only on an explicit dispose; the finalizer path
                // leaves managed objects alone.
                serialInterface.Dispose();
            }
            base.Dispose( disposing );
        }

        private void UpdateControls() {
            // Both flags are needed: between serialInterface.Connect and adapter.Connect the port
            // is open but the window still counts as disconnected.
            bool connected = adapter.IsConnected && serialInterface.IsConnected;

            portBox.Enabled = !connected;
            connectButton.Enabled = !connected;
            disconnectButton.Enabled = connected;
            foreach ( CheckBox signalBox in signalBoxes ) {
                signalBox.Enabled = connected;
            }
            refreshButton.Enabled = connected;
            addressBox.Enabled = connected;
            loadButton.Enabled = connected;
            // Reset also needs a loaded table, because resetButton_Click calls it without a null
            // check.
            resetButton.Enabled = connected && propertyTable != null;
            // Disabling the panel also disables every control of the property table inside it.
            propertyPanel.Enabled = connected;
        }
    }
}
