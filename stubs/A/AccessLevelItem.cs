// Stands in for the access-control client library's id/name item (A.AccessLevel) that the setup program
// uses for access levels and departments. Its callers spell id and name in four ways.
namespace A
{
    public class AccessLevel
    {
        public int Id { get; }
        public string Name { get; }

        public AccessLevel(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int GetId() { return Id; }
        public string GetName() { return Name; }
        public int A() { return Id; }
        public string a() { return Name; }

        public AccessLevel Clone()
        {
            return new AccessLevel(Id, Name);
        }

        public bool IsIdenticalTo(AccessLevel other)
        {
            return other != null && other.Id == Id && other.Name == Name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
