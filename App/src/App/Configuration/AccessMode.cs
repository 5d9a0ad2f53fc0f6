/*
 * Lists three access modes; Default aliases General, so both are 1.
 */
using A;
using Net2Base.DAO;
using LorvaTro.DAO;
using LorvaTro.Logic;

namespace App.Configuration
{
    public enum AccessMode
    {
        Setup = 0,
        General = 1,
        Secure = 2,
        Default = General
    }
}
