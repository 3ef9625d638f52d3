using System;

namespace DotS {

/// <summary>
/// Exception thrown when an unsupported adapter is connected
/// </summary>
public class AdapterUnsupportedException : Exception {

	// -------------------------------------------------
	// fields
	
	/// <summary>
	/// the name of the adapter that was connected
	/// </summary>
	private readonly string name;
	
	
	// -------------------------------------------------
	// constructors

	/// <summary>
	/// Initializes a new exception instance
	/// </summary>
	/// <param name="name">the name of the adapter that was connected</param>
	public AdapterUnsupportedException(string name) {

		// save arguments
		this.name = name;

	}
	
	
	// -------------------------------------------------
	// properties

	/// <summary>
	/// Gets the name of the adapter that was connected
	/// </summary>
	public string Name {
		// Holds the adapter name that was read and not accepted. The base exception is built
		// without a message, so this is the only detail the thrown exception carries.
		get {
			return name;
		}
	}

}

}
