using Xunit;

// The program's state that the tests drive is static (the language table, the open servers): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
