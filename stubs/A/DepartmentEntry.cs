// Stand-in for the maker's framework pair record: an id with its text (a department id and its name, or a user id
// and its GUID).
namespace A
{
    public class DepartmentEntry
    {
        private readonly int m_first;
        private readonly string m_second;

        public DepartmentEntry(int first, string second)
        {
            m_first = first;
            m_second = second;
        }

        public int GetFirst()
        {
            return m_first;
        }

        public string Get()
        {
            return m_second;
        }
    }
}
