/*
 * A KeyValue whose key holds the cookie name.
 */
using System;

namespace ObveRex.DAOs
{
    class WebProxyCookie : KeyValue
    {
        public WebProxyCookie(String name, String value) : base(name, value)
        {
        }
    }
}
