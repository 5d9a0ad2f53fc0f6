/*
 * A JSON data string with its originator and an operator role id, held as plain settable
 * properties.
 */
using System;

namespace ObveRex.DAOs
{
    class WebSocketMessageRequestContainer
    {
        public String JsonData
        {
            get;
            set;
        }

        public String Originator
        {
            get;
            set;
        }

        public int OperatorRoleId
        {
            get;
            set;
        }
    }
}
