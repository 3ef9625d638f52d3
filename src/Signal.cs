namespace DotS {
/// <summary>
/// Upstream signal lines
/// </summary>
public enum Signal : int {

	/// <summary>
	/// Run signal
	/// </summary>
	RUN = 0,

	/// <summary>
	/// Direction signal
	/// </summary>
	DIR = 1,

	/// <summary>
	/// Bypass signal
	/// </summary>
	BYP = 2,

	/// <summary>
	/// Clear-To-Send
	/// </summary>
	CTS = 3,

	/// <summary>
	/// Request-To-Send
	/// </summary>
	RTS = 4,

	/// <summary>
	/// Fault signal
	/// </summary>
	FLT = 5

}

}
