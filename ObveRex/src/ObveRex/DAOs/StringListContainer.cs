/*
 * A message whose type is given at construction and which carries a list of strings. Its seq comes
 * from a counter shared by all instances of this class, starting at 2.
 */
using System;
using System.Collections.Generic;

namespace ObveRex.DAOs
{
    class StringListContainer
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

        public List<String> payLoad
        {
            get;
            set;
        }

        static int lastSeq = 1;

        public StringListContainer(String type)
        {
            this.seq = lastSeq = lastSeq + 1;
            this.type = type;
        }
    }
}
