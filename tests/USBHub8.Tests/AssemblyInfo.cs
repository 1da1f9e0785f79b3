using Xunit;

// Mono crashes when two GUI tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
