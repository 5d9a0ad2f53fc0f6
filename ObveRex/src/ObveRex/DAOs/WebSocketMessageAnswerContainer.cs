/*
 * A JSON data string together with an originator string, with no logic.
 */
using System;

namespace ObveRex.DAOs
{
    class WebSocketMessageAnswerContainer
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
    }
}
