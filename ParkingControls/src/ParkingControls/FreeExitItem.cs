namespace ParkingControls
{
    /// <summary>
    /// A user field of the access-control system, offered in the guest page's marker-field list.
    /// </summary>
    public class FreeExitItem
    {
        readonly string m_name;

        public FreeExitItem(string name)
        {
            m_name = name;
        }

        public string GetName()
        {
            return m_name;
        }

        public override string ToString()
        {
            return m_name;
        }
    }
}
