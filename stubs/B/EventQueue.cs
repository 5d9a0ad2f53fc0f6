// Stand-in for the maker's framework queue: a thread-safe blocking FIFO
// (many producers, one consumer) that the service's event loops and the websocket client share.
using System.Collections.Generic;
using System.Threading;

namespace B
{
    public class EventQueue<T>
    {
        private readonly Queue<T> m_items = new Queue<T>();

        public void Enqueue(T item)
        {
            lock (m_items)
            {
                m_items.Enqueue(item);
                Monitor.PulseAll(m_items);
            }
        }

        /// <summary>Blocks until an item is there and returns it.</summary>
        public T Dequeue()
        {
            lock (m_items)
            {
                while (m_items.Count == 0)
                    Monitor.Wait(m_items);
                return m_items.Dequeue();
            }
        }

        public int Count
        {
            get { lock (m_items) return m_items.Count; }
        }
    }
}
