/*
 * A message whose type is fixed to "redirect", with a string payload and a seq taken from a
 * class-wide counter; the first instance gets seq 2, the next 3.
 */
using System;

namespace ObveRex.DAOs
{
    class RedirectContainer
    {
        public String type
        {
            get;
            set;
        }

        public int seq
        {
            get;
            set;
        }

        public String payLoad
        {
            get;
            set;
        }

        static int lastSeq = 1;

        public RedirectContainer()
        {
            this.type = "redirect";
            this.seq = lastSeq = lastSeq + 1;
        }
    }
}
