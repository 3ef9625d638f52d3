namespace DotS {
/// <summary>
/// Types of adapter properties
/// </summary>
public enum PropertyType : int {

	/// <summary>
	/// int type properties are numeric values
	/// </summary>
	INT = 0,

	/// <summary>
	/// binary type properties are 2 bytes long
	/// </summary>
	BINARY = 1,

	/// <summary>
	/// float type properties are floating point
	/// numbers - usually electrical measurements
	/// </summary>
	FLOAT = 2,

	/// <summary>
	/// enum type properties are defined byte
	/// </summary>
	ENUM = 3

}

}
