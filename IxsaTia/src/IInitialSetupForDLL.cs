/*
 * Lets a DLL expose its setup work through a single RunInitialSetup call.
 */
namespace IxsaTia {
    public interface IInitialSetupForDLL {
        void RunInitialSetup();
    } //IInitialSetupForDLL
}
