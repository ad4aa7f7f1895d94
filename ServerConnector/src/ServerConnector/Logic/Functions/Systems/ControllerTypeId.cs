/*
 * Numbers the controller types; the values skip 8, 9 and 13.
 */
namespace ServerConnector.Logic.Functions.Systems
{
    public enum ControllerTypeId
    {
        Zeus = 0,
        Zeus_CE = 1,
        Zeus_CE2 = 2,
        GSW1 = 3,
        GSW2 = 4,
        N8_SMALL_INTERCOM = 5,
        N8_KP = 6,
        EV11_KP = 7,
        W_LOCK = 10,
        SOLO_CE = 11,
        GSW1_VIDEO = 12,
        N8_CE_ZEUS_KP2_REV2 = 14,
        N8_SMALL = 15,
        N8_CE_ZEUS_KP2 = 16
    }
}
