// Stands in for the maker's base class of controller factories (B.ControllerBase); it adds nothing.
namespace B
{
    public abstract class ControllerBase
    {
    }
}
