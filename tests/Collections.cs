using Xunit;

namespace ZalviMex.Tests
{
    /// <summary>
    /// AppEnvironment.WorkPath and the variables are process-wide, so the tests that set them run one
    /// at a time.
    /// </summary>
    [CollectionDefinition("WorkPath", DisableParallelization = true)]
    public class WorkPathCollection
    {
    }
}
