using Xunit;

/// <summary>The engine's state is global, so the tests run one at a time.</summary>
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }
