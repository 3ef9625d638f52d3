namespace DotS {
/// <summary>
/// Defines whether a property is read-only or read-write
/// </summary>
public enum PropertyAccess : int {

	/// <summary>
	/// Property is read only
	/// </summary>
	READ_ONLY = 0,

	/// <summary>
	/// Property is read write
	/// </summary>
	READ_WRITE = 1

}

}
