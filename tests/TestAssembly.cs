// The licence level, log4net and the demo ports are process-wide: test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
