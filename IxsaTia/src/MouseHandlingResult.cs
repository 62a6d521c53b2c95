using System;

/// <summary>
/// A result passed back from the handler, to see how things are handling the click
/// </summary>
[Flags]
public enum MouseHandlingResult {
    None = 0,

    DoNotPlayClickSound = 1,
    PlayClickDeniedSound = 2,
    Unused1 = 1 << 2,
    Unused2 = 1 << 3,
} //MouseHandlingResult
