using Xunit;

// The engine keeps its device, timer, caches and queue in static fields of RXCore, so the tests
// run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
