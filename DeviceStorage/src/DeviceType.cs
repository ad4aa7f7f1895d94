/*
 * Numeric device-type codes; several names share a value (for example Zeus and ZEUS4_MC are both
 * 0), so converting a number back to a name can yield any alias.
 */
namespace DeviceStorage
{
    public enum DeviceType
    {
        ZEUS4_MC = 0,
        ZEUS4_MC_LITE = 14,
        ZEUS4_VD = 1,
        ZEUS4_VD_LITE = 2,
        ZEUS8 = 16,
        GSW1 = 3,
        GSW2 = 4,
        Normal = 5,
        KP = 6,
        KP_LCD = 7,
        KC = 8,
        WLOCK = 10,
        GSW2_TORSARIA = 11,
        WIGI = 12,
        ALBA = 15,
        SoloAlba = ALBA,
        Zeus = ZEUS4_MC,
        Stun_plus = ZEUS4_VD,
        Yoda = ZEUS4_VD_LITE,
        Vador = ZEUS4_MC_LITE,
        /// <summary>
        /// Has the same value 2 as ZEUS4_VD_LITE and Yoda, so code testing for any of these also
        /// matches the others.
        /// </summary>
        KXT1Ultimate = 2,
        Control = 9,
        EasyManager = 17,
        ComNetDongle = 18,
    }
}
