/*
 * A request path, parameters as a list of string arrays, and an operator level, held as plain
 * settable properties.
 */
using System;
using System.Collections.Generic;

namespace ObveRex.DAOs
{
    class WebSocketRequestContainer
    {
        public String Path
        {
            get;
            set;
        }

        public List<String[]> KeyValueParams
        {
            get;
            set;
        }

        public int OperatorLevel
        {
            get;
            set;
        }
    }
}
