using Xunit;

// The engine stand-in keeps one scene at a time in statics: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
