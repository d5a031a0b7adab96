// The service client keeps its sender, server and paths in static state: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
