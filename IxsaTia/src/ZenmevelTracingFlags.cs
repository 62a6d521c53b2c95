using System;

namespace IxsaTia {
    /// <summary>
    /// Bit flags for debug tracing, combined with Add and tested with Has; GetDebugString names the
    /// set bits from 1 up to 2^19. None is 0, so no tracing is on by default.
    /// </summary>
    [Flags]
    public enum ZenmevelTracingFlags {
        None = 0
    } //ZenmevelTracingFlags
}
