/*
 * Enumerates supported camera server types and the two HTTP authentication schemes, basic and
 * digest.
 */
namespace ANPRServer
{

    public enum ServerTypeEnum
    {
        NEDAP_LUMO,
        HIKVISION,
        HIKVISION2,
        DAHUA,
        TATTILE,
        AVUTEC,
        AXIS,
        TEST = 999
    }

    public enum ServerAuthEnum
    {
        BASIC,
        DIGEST
    }
}
