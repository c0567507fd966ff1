using System;

/// <summary>
/// State of the obfuscator's string runtime (StringResolver).
/// </summary>
[Flags]
internal enum StateFlags {
	Initialized = 1
}
