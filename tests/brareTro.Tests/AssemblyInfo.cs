using Xunit;

// The message bus, the command bus and the device singletons are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
