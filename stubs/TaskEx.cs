// Stand-in for Microsoft.Bcl.Async's TaskEx (not available here); hands on to Task.Run.
using System;

namespace System.Threading.Tasks
{
    public static class TaskEx
    {
        public static Task Run(Func<Task> function)
        {
            return Task.Run(function);
        }
    }
}
