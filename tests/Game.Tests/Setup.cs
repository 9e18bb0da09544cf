using Xunit;

// The engine stand-in holds static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
