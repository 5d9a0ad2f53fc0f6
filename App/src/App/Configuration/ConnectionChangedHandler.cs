/*
 * Declares a callback taking an I/O board and whether it is an entrance.
 */
using LorvaTro.DAO;

namespace App.Configuration
{
    public delegate void ConnectionChangedHandler(ModbusIoBoard acu, bool isEntrance);
}
