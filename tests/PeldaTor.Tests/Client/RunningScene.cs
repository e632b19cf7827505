using Godot;

namespace PeldaTor.Tests.Client;

// The Godot stand-in keeps the Input state and the clock in statics, so scene tests run one at a time.
[CollectionDefinition(Name, DisableParallelization = true)]
public sealed class SceneTreeCollection
{
    public const string Name = "SceneTree";
}

// Starts a scene root the way stubs/GodotHost does: a new SceneTree, the root added as the current scene.
internal sealed class RunningScene<T> : IDisposable where T : Node, new()
{
    public RunningScene(int frames = 1)
    {
        Root = new T { Name = typeof(T).Name };
        Tree.AddScene(Root);
        Tree.RunFrames(frames);
    }

    public SceneTree Tree { get; } = new();
    public T Root { get; }

    public TNode Find<TNode>(string path) where TNode : Node =>
        Assert.IsAssignableFrom<TNode>(Tree.FindNode(path));

    public string Drawn(string path) => string.Join(" | ", Tree.DrawnStrings(Find<CanvasItem>(path)));

    public string Run(string command) => Tree.RunCommand(command);

    public void Dispose() => Tree.Shutdown();
}
