// Stands in for the maker's setup-program framework (Net2MgrBase.Controller): the contract every page
// controller of a setup program fulfils, and the handler its validity and busy events use.
namespace Net2MgrBase.Controller
{
    public delegate void BoolValueChangeHandler(object sender, bool value);

    public interface I_Controller
    {
        void Init();
        void Activate();
        void DeActivate();
        bool IsChanged();
        bool IsValid();
        void WriteSettings();
        bool MustBeConcealed { get; set; }
    }
}
