using Xunit;

// The game and the engine stand-in keep their state in statics and singletons: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
