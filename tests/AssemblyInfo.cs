// The engine stand-in keeps static state: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
