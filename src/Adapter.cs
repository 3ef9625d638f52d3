using System;

namespace DotS {
/// <summary>
/// Class to control a DotS adapter
/// </summary>
public class Adapter : AdapterBase {

	// -------------------------------------------------
	// fields

	/// <summary>
	/// Number of upstream signal lines
	/// </summary>
	private static readonly byte SIGNAL_COUNT = 6;

	/// <summary>
	/// Number of the string property that contains the name
	/// </summary>
	private static readonly byte PROP_NAME = 10;

	/// <summary>
	/// Number of the sring property that contains the software version
	/// </summary>
	private static readonly byte PROP_SOFTWARE_VERSION = 11;

	/// <summary>
	/// Event change chain for the upstrem signal values change
	/// </summary>
	private Event<Signal> upstreamSignalUpdated;

	/// <summary>
	/// Storage for signal states
	/// </summary>
	private bool[] signalStates = new bool[SIGNAL_COUNT];

	/// <summary>
	/// SerialInterface object attached to the adapter
	/// </summary>
	private SerialInterface port;
	
	
	// -------------------------------------------------
	// events

	/// <summary>
	/// Event that fires when an upstream signal is updated
	/// </summary>
	public event Event<Signal> UpstreamSignalUpdated {
		add {
			upstreamSignalUpdated += value;
		}
		remove {
			upstreamSignalUpdated -= value;
		}
	}


	// -------------------------------------------------
	// constructors

	/// <summary>
	/// Initializes a new instance of the Adapter class
	/// </summary>
	/// <param name="port">SerialInterface object attached to the adapter</param>
	public Adapter(SerialInterface port) {

		// save port
		this.port = port;

	}


	// -------------------------------------------------
	// public methods

	/// <summary>
	/// Connects to the physical adapter
	/// </summary>
	public void Connect() {

		// get the name of the adapter
		// The property text may arrive wrapped in double quotes. Trim only strips quote characters
		// from the two ends and leaves any spaces, so " ZL.S-F32" would not match.
		string name = port.ReadAdapterProperty(PROP_NAME).Trim(new char[] { '"' });

		// check if it switches modes
		if(name == NAME_F64) {

			// switch into g6.0 support
			port.WriteModeSwitch();

			// read the name of the adapter again
			// After the mode switch the name is read again, and only this second name decides
			// whether the adapter is supported. A combined unit that still reports its old name is
			// rejected.
			name = port.ReadAdapterProperty(PROP_NAME).Trim(new char[] { '"' });

		}

		// check if it doesn't know this adapter
		if(name != NAME_F32) {
			// The adapter is rejected before the version or signals are read, and nothing is
			// marked connected. IsConnected, Name and SoftwareVersion keep their earlier values.
			throw new AdapterUnsupportedException(name);
		}

		// get the software version of the adapter
		string soft = port.ReadAdapterProperty(PROP_SOFTWARE_VERSION).Trim(new char[] { '"' });

		// read the upstream signal lines
		// They are read while IsConnected is still false, so ReadUpstreamSignals fires no signal
		// events during a first connect.
		ReadUpstreamSignals(port);

		// set that we're connected
		Name = name;
		SoftwareVersion = soft;
		IsConnected = true;

	}

	/// <summary>
	/// Disconnects from the physical adapter
	/// </summary>
	public void Disconnect() {

		// set to null
		Name = UNKNOWN;
		SoftwareVersion = UNKNOWN;
		ProductCode = PRODUCT_CODE_NONE;

		// mark not connected
		IsConnected = false;

	}

	/// <summary>
	/// Gets the state of an upstream signal
	/// </summary>
	/// <param name="signal">the signal to get</param>
	/// <returns>the state of the signal</returns>
	public bool GetUpstreamSignal(Signal signal) {
		// Relies on the Signal values running from 0 to 5, matching the six slots in signalStates.
		// Adding a signal needs SIGNAL_COUNT raised as well.
		return signalStates[(int)signal];
	}

	/// <summary>
	/// Reads all upstream signal lines from the device.
	/// This is automatically called during Connect()
	/// </summary>
	/// <param name="port">the port to query</param>
	public void ReadUpstreamSignals(SerialInterface port) {

		// read signal lines
		for(int i = 0; i < SIGNAL_COUNT; i++) {
			// The cast from i assumes every Signal is numbered without gaps from 0 up to
			// SIGNAL_COUNT - 1.
			signalStates[i] = port.ReadUpstreamSignal((Signal)i);
		}

		// fire events
		if(IsConnected && upstreamSignalUpdated != null) {
			// When connected, one event goes out for each of the six lines, whether or not its
			// value changed.
			upstreamSignalUpdated(Signal.RTS);
			upstreamSignalUpdated(Signal.CTS);
			upstreamSignalUpdated(Signal.FLT);
			upstreamSignalUpdated(Signal.RUN);
			upstreamSignalUpdated(Signal.DIR);
			upstreamSignalUpdated(Signal.BYP);
		}

	}
	
	/// <summary>
	/// Toggles an upstream signal line and emits an event
	/// </summary>
	/// <param name="signal">the signal to toggle</param>
	public void ToggleUpstreamSignal(Signal signal) {

		// if we're not writing to a write signal
		if(signal == Signal.RTS || signal == Signal.FLT) {
			// RTS and FLT can only be read. They are rejected before the stored state is touched.
			throw new Exception("Writing to read only signal");
		}

		// toggle signal
		signalStates[(int)signal] = !signalStates[(int)signal];

		// write
		port.WriteUpstreamSignal(signal, signalStates[(int)signal]);

		// emit event
		if(upstreamSignalUpdated != null) {
			// Unlike ReadUpstreamSignals, this event fires even when the adapter is not connected.
			upstreamSignalUpdated(signal);
		}
		
	}

}

}
