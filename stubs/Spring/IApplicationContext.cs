// Stands in for Spring.NET's IApplicationContext, which is not available.
using Spring.Objects.Factory;

namespace Spring.Context
{
    public interface IApplicationContext : IListableObjectFactory
    {
    }
}
