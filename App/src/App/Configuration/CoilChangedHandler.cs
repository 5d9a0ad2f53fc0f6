/*
 * Declares a callback taking an I/O board, department id and entrance flag.
 */
using App.Configuration;
using Net2Base.DAO;
using LorvaTro.DAO;

namespace App.Configuration
{
    public delegate void CoilChangedHandler(ModbusIoBoard acu, int departmentId, bool isEntrance);
}
