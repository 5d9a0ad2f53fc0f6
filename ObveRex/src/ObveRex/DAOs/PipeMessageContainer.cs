/*
 * A type string and a payload string, with no logic of their own.
 */
using System;

namespace ObveRex.DAOs
{
    class PipeMessageContainer
    {
        public String type
        {
            get;
            set;
        }

        public String payLoad
        {
            get;
            set;
        }
    }
}
