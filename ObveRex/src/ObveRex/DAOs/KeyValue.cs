/*
 * A plain key and value string pair, used for query parameters and, through WebProxyCookie, for
 * cookies. The parameterless constructor leaves both null.
 */
using System;

namespace ObveRex.DAOs
{
    class KeyValue
    {
        public String key
        {
            get;
            set;
        }

        public String value
        {
            get;
            set;
        }

        public KeyValue()
        {
        }

        public KeyValue(String key, String value)
        {
            this.key = key;
            this.value = value;
        }
    }
}
