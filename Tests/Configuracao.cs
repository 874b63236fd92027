using Xunit;

// The server's lists and the registry are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
