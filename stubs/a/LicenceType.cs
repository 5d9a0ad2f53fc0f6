// Stand-in for the maker's framework: the licence levels that the access-control server's licence answer gives.
namespace a
{
    public enum LicenceType
    {
        STD,
        PRO,
        ULTIMATE,
        Infoterminal,
        WebServer
    }
}
