using System;

namespace DotS {
/// <summary>
/// Base class for DotS adapters
/// </summary>
public class AdapterBase {

	// -------------------------------------------------
	// fields

	/// <summary>
	/// Name of the adapter
	/// </summary>
	private string name = UNKNOWN;

	/// <summary>
	/// Product code of the adapter
	/// </summary>
	private byte productCode = PRODUCT_CODE_NONE;

	/// <summary>
	/// Software version of the adapter
	/// </summary>
	private string softwareVersion = UNKNOWN;

	/// <summary>
	/// Value the stands for no product code
	/// </summary>
	protected static readonly byte PRODUCT_CODE_NONE = 0;

	/// <summary>
	/// Product code for the DotS-F32
	/// </summary>
	protected static readonly byte PRODUCT_CODE_F32 = 20;
	
	/// <summary>
	/// Static name for g6.0 ZTC-F64 DotS combo
	/// </summary>
	protected static readonly string NAME_F64 = "ZTC-F64";
	
	/// <summary>
	/// Static name for g6.0 ZL.S-F32 DotS combo
	/// </summary>
	protected static readonly string NAME_F32 = "ZL.S-F32";
	
	/// <summary>
	/// String that represents an unknown value
	/// </summary>
	protected static readonly string UNKNOWN = "Unknown";

	/// <summary>
	/// Event chain for when a connection event occurs
	/// </summary>
	private Event connected;

	/// <summary>
	/// Event chain for when a disconnection event occurs
	/// </summary>
	private Event disconnected;

	/// <summary>
	/// Event change chain for when a name changes
	/// </summary>
	private Event<string> nameChanged;

	/// <summary>
	/// Event change chain for when the software version changes
	/// </summary>
	private Event<string> softwareVersionChanged;

	/// <summary>
	/// Event change chain for when the product code changes
	/// </summary>
	private Event<byte> productCodeChanged;

	/// <summary>
	/// Whether the adapter is connected
	/// </summary>
	private bool isConnected;
	
	
	// -------------------------------------------------
	// events

	/// <summary>
	/// Event that fires when the adapter is connected
	/// </summary>
	public event Event Connected {
		add {
			connected += value;
		}
		remove {
			connected -= value;
		}
	}

	/// <summary>
	/// Event that fires when the adapter is disconnected/
	/// </summary>
	public event Event Disconnected {
		add {
			disconnected += value;
		}
		remove {
			disconnected -= value;
		}
	}

	/// <summary>
	/// Event that fires when the adapter's name changes
	/// </summary>
	public event Event<string> NameChanged {
		add {
			nameChanged += value;
		}
		remove {
			nameChanged -= value;
		}
	}

	/// <summary>
	/// Event that fires when the adapter's software version changes
	/// </summary>
	public event Event<string> SoftwareVersionChanged {
		add {
			softwareVersionChanged += value;
		}
		remove {
			softwareVersionChanged -= value;
		}
	}

	/// <summary>
	/// Event that fires when the adapter's product code changes.
	/// This usually never happens unless the adater jack is removed
	/// </summary>
	public event Event<byte> ProductCodeChanged {
		add {
			productCodeChanged += value;
		}
		remove {
			productCodeChanged -= value;
		}
	}


	// -------------------------------------------------
	// public properties

	/// <summary>
	/// Gets whether the adapter is connected.
	/// Protected set implies that this class should
	/// control when this turns on or off.
	/// </summary>
	public bool IsConnected {
		get {
			return isConnected;
		}
		protected set {
			// The event only fires on a real change, so setting the same state twice raises no
			// second Connected or Disconnected event.
			if(isConnected != value) {

				// set value
				isConnected = value;

				// fire event based on value
				if(isConnected) {
					// Connect sets the name and version before this, so Connected handlers
					// already see the values that were just read.
					if(connected != null) {
						connected();
					}
				} else {
					// Disconnect clears the name, software version and product code before setting
					// this to false, so Disconnected handlers already see Unknown and no product code.
					if(disconnected != null) {
						disconnected();
					}
				}

			}
		}
	}
	
	/// <summary>
	/// Gets the name of the adapter.
	/// </summary>
	public string Name {
		get {
			return name;
		}
		protected set {

			// if changed
			if(name != value) {

				// change value
				name = value;

				// fire event
				if(nameChanged != null) {
					nameChanged(name);
				}

			}
		}
	}

	/// <summary>
	/// Gets the product code of the adapter.
	/// </summary>
	public byte ProductCode {
		get {
			return productCode;
		}
		protected set {

			// if changed
			if(productCode != value) {

				// change value
				productCode = value;

				// fire event
				if(productCodeChanged != null) {
					productCodeChanged(productCode);
				}

			}
		}
	}

	/// <summary>
	/// Gets the software version of the adapter
	/// </summary>
	public string SoftwareVersion {
		get {
			return softwareVersion;
		}
		protected set {

			// if changed
			if(softwareVersion != value) {

				// change value
				softwareVersion = value;

				// fire event
				if(softwareVersionChanged != null) {
					softwareVersionChanged(softwareVersion);
				}

			}
		}
	}

}

}
