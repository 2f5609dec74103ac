// Stand-in for Thread.SetProcessorAffinity, an Xbox 360 call that pins a thread to one of the
// console's hardware threads. .NET has no such call and leaves scheduling to the system, so here
// it does nothing.
namespace System.Threading
{
    public static class ThreadProcessorAffinity
    {
        public static void SetProcessorAffinity(this Thread thread, params int[] processors)
        {
        }
    }
}
