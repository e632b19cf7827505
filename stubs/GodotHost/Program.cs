// Stand-in for the Godot engine's start (not the engine's code): instantiates the main scene's root
// node by class name, adds it to the stand-in SceneTree and runs typed commands from standard input
// (frames, key, hold, release, mouse, mousebutton, joy, axis, press, toggle, select, slide, type,
// meta, click, tree, quit), one a line, until quit or the end of input.
using Godot;

const string DefaultRoot = "BeltaZa.PeldaTor.Client.Nodes.UniverseZoneSessionNode";
string wanted = args.Length > 0 ? args[0] : DefaultRoot;

Type[] nodeTypes = typeof(BeltaZa.PeldaTor.Client.Nodes.UniverseZoneSessionNode).Assembly.GetTypes()
    .Where(t => typeof(Node).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
    .ToArray();
Type? rootType = nodeTypes.FirstOrDefault(t => t.FullName == wanted) ?? nodeTypes.FirstOrDefault(t => t.Name == wanted);
if (rootType == null)
{
    Console.Error.WriteLine($"error: no client Node class '{wanted}'");
    return 2;
}

var tree = new SceneTree();
Node root;
try
{
    root = (Node)Activator.CreateInstance(rootType)!;
}
catch (System.Reflection.TargetInvocationException e)
{
    Console.Error.WriteLine($"error: {rootType.Name} could not be created: {e.InnerException?.Message}");
    return 1;
}
root.Name = rootType.Name;
tree.AddScene(root);
Console.WriteLine($"ok started {rootType.FullName}");

string? line;
while (!tree.IsQuitting && (line = Console.ReadLine()) != null)
{
    string reply = tree.RunCommand(line);
    if (reply.Length > 0) Console.WriteLine(reply);
}

tree.Shutdown();
return tree.ExitCode;
