// Stand-in for the maker's framework: the roles of the operators that may use the program.
namespace a
{
    public enum AccessLevel
    {
        Administrator,
        Operator,
        Supervisor
    }
}
