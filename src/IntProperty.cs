using System;

namespace DotS {
/// <summary>
/// Class for holding an int adapter property
/// </summary>
public class IntProperty : Property {

	// -------------------------------------------------
	// member fields

	/// <summary>
	/// Current value of the property
	/// </summary>
	private int current;

	/// <summary>
	/// Maximum value of the property
	/// </summary>
	private int maximum;

	/// <summary>
	/// Minimum value of the property
	/// </summary>
	private int minimum;


	// -------------------------------------------------
	// constructors

	/// <summary>
	/// Initializes a new instance of the IntProperty class
	/// </summary>
	/// <param name="number">property number</param>
	/// <param name="name">property name</param>
	/// <param name="description">propertu description</param>
	/// <param name="type">property read/write type</param>
	/// <param name="current">current value</param>
	/// <param name="minimum">minimum value</param>
	/// <param name="maximum">maximum value</param>
	public IntProperty(byte number, string name, string description, PropertyAccess type, int current, int minimum, int maximum) : base(number, name, description, type) {
		
		// save values
		this.current = current;
		// Minimum and maximum are stored as given. Neither here nor in the Value setter is current
		// checked against them, and minimum may exceed maximum.
		this.minimum = minimum;
		this.maximum = maximum;
		
	}


	// -------------------------------------------------
	// public properties
	

	/// <summary>
	/// Maximum value of the property
	/// </summary>
	public int Maximum {
		get {
			return maximum;
		}
	}

	/// <summary>
	/// Minimum value of the property
	/// </summary>
	public int Minimum {
		get {
			return minimum;
		}
	}

	/// <summary>
	/// Type of the property
	/// </summary>
	public override PropertyType Type {
		get {
			return PropertyType.INT;
		}
	}


	// -------------------------------------------------
	// value abstractions

	/// <summary>
	/// Text value of the current property
	/// </summary>
	public override string TextValue {
		get {
			// TextValue and Value both give the same decimal text of current. ToString here
			// follows the current culture.
			return current.ToString();
		}
	}

	/// <summary>
	/// Value of the current property
	/// </summary>
	public override string Value {
		get {
			return current.ToString();
		}
		set {
			// int.Parse uses the current culture. It throws on null, on text that is not a number,
			// and on values outside the int range, and current is left unchanged when it does.
			current = int.Parse(value);
		}
	}

	/// <summary>
	/// Numeric value of the current property
	/// </summary>
	public int NumericValue {
		get {
			return current;
		}
	}

}

}
