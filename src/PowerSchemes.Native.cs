internal sealed partial class PowerSchemes
{
    private sealed partial class NativePowerApi
    {
        /// <summary>
        /// What PowerEnumerate lists (POWER_DATA_ACCESSOR in powrprof): AccessScheme (16) lists the
        /// power schemes.
        /// </summary>
        private enum PowerDataAccessor : uint
        {
            AccessScheme = 16,
        }
    }
}
