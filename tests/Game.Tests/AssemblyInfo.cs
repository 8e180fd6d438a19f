// The engine stand-in and the game's singletons are shared: test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
