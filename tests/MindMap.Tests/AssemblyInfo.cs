using Xunit;

// One engine per process: the engine stand-in's scene is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
