namespace EasySetDroid
{
    // The kind of code a code dialog edits, as TorsariaParameterDialog's TYPE_* values.
    public enum ConfigSettingsCodeKind
    {
        /// <summary>
        /// Values start at 1, so a default of zero matches no kind.
        /// </summary>
        PIN = 1,
        SPIN = 2,
        CLIP = 3,
        VIDEO = 4
    }
}
