/*
 * Declares one operation, OpenAppStore, which takes no arguments and returns nothing, for an
 * implementation to supply.
 */
namespace SollaRia.Helpers
{
    public interface IOpenAppStore
    {
        void OpenAppStore();
    }
    
}
