using System;

namespace DotS {
/// <summary>
/// Delegate void with no parameters
/// </summary>
public delegate void Event();

/// <summary>
/// Delegate void with 1 parameter
/// </summary>
/// <typeparam name="Arg1">the type of the first parameter</typeparam>
/// <param name="arg1">first parameter</param>
public delegate void Event<Arg1>(Arg1 arg1);

/// <summary>
/// Delegate void with 2 parameters
/// </summary>
/// <typeparam name="Arg1">type of the first parameter</typeparam>
/// <typeparam name="Arg2">type of the second parameter</typeparam>
/// <param name="arg1">first parameter</param>
/// <param name="arg2">second parameter</param>
public delegate void Event<Arg1, Arg2>(Arg1 arg1, Arg2 arg2);

}
