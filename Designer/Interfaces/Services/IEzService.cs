/*
 * Declares a get and set pair for a single value of type T.
 */
namespace ZalviMex.Designer.Interfaces.Services
{
    public interface IEzService<T>
    {
        T Get();
        void Set(T val);
    }
}
