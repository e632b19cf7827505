// Stand-in for the Godot engine (not the engine's code): the node tree (children, names, paths,
// lifecycle as nodes enter and leave the running tree, deferred freeing), the root viewport/window,
// and the plain nodes the client creates.
using Godot.Collections;

namespace Godot;

public class Node : GodotObject
{
    public enum InternalMode { Disabled = 0 }
    /// <summary>
    /// Only Inherit and Disabled exist here and nothing pauses, so only Disabled stops processing;
    /// Godot also has Pausable, WhenPaused and Always modes tied to the tree's pause state.
    /// </summary>
    public enum ProcessModeEnum { Inherit = 0, Disabled = 4 }

    internal const int NotificationEnterTree = 10;
    internal const int NotificationExitTree = 11;
    internal const int NotificationReady = 13;

    private static long _autoNameCounter;
    private string _name = "";
    private Node? _parent;
    private readonly List<Node> _children = new();
    private bool _readyDone;
    internal SceneTree? Tree;
    internal bool QueuedForDeletion;

    public Node() { }

    public StringName Name
    {
        get => new(_name);
        // The text is stored unchanged here; Godot replaces characters that node names may not
        // contain, such as '/' or ':', before checking siblings.
        set
        {
            _name = value?.Text ?? "";
            _parent?.ValidateChildName(this, true);
        }
    }

    internal string NameText => _name;
    internal IReadOnlyList<Node> ChildList => _children;

    public ProcessModeEnum ProcessMode { get; set; }

    public virtual void _Ready() { }
    public virtual void _Process(double delta) { }
    public virtual void _PhysicsProcess(double delta) { }
    public virtual void _Input(InputEvent @event) { }
    public virtual void _UnhandledInput(InputEvent @event) { }
    public virtual void _EnterTree() { }
    public virtual void _ExitTree() { }

    public void AddChild(Node node, bool forceReadableName = false, InternalMode @internal = InternalMode.Disabled)
    {
        if (node == null) { GD.PushError("AddChild: the node is null."); return; }
        if (node == this) { GD.PushError($"Can't add child '{node._name}' to itself."); return; }
        if (node._parent != null)
        {
            GD.PushError($"Can't add child '{node._name}' to '{_name}', already has a parent '{node._parent._name}'.");
            return;
        }
        if (node.Freed) { GD.PushError("Can't add a freed node."); return; }

        node._parent = this;
        ValidateChildName(node, forceReadableName);
        _children.Add(node);
        if (Tree != null)
        {
            node.PropagateEnterTree(Tree);
            node.PropagateReady();
        }
        ChildrenChanged();
    }

    public void RemoveChild(Node node)
    {
        if (node._parent != this) { GD.PushError($"Cannot remove child '{node._name}' as it is not a child of '{_name}'."); return; }
        if (node.Tree != null) node.PropagateExitTree();
        _children.Remove(node);
        node._parent = null;
        ChildrenChanged();
    }

    internal void MoveChildToEnd(Node node)
    {
        if (node._parent != this) return;
        _children.Remove(node);
        _children.Add(node);
        ChildrenChanged();
    }

    public Node? GetParent() => _parent;
    public T GetParent<T>() where T : class => (T)(object)_parent!;

    public Array<Node> GetChildren(bool includeInternal = false) => new(_children);

    public bool IsInsideTree() => Tree != null;

    public SceneTree? GetTree()
    {
        if (Tree == null) GD.PushError("GetTree: the node is not inside a scene tree.");
        return Tree;
    }

    /// <summary>
    /// This always gives the tree's root, whereas Godot gives the nearest enclosing viewport, which
    /// differs for nodes under a SubViewport.
    /// </summary>
    public Viewport? GetViewport() => Tree?.Root;

    public T? GetNodeOrNull<T>(NodePath path) where T : class => ResolvePath(path.Text) as T;

    // "owned" keeps only nodes that have an owner: nodes built in code have none, and the stand-in loads no scenes
    // that would set one, so an owned search finds nothing.
    public Node? FindChild(string pattern, bool recursive = true, bool owned = true)
    {
        foreach (Node child in _children)
        {
            if (!owned && Match(child._name, pattern)) return child;
            if (recursive && child.FindChild(pattern, true, owned) is { } found) return found;
        }
        return null;
    }

    public Array<Node> FindChildren(string pattern, string type = "", bool recursive = true, bool owned = true)
    {
        var found = new List<Node>();
        if (!owned) CollectChildren(pattern, type, recursive, found);
        return new Array<Node>(found);
    }

    public void QueueFree()
    {
        if (QueuedForDeletion || Freed) return;
        SceneTree? tree = Tree ?? SceneTree.Current;
        if (tree == null) { FreeNow(); return; }
        QueuedForDeletion = true;
        tree.QueueDelete(this);
    }

    private void CollectChildren(string pattern, string type, bool recursive, List<Node> found)
    {
        foreach (Node child in _children)
        {
            if ((pattern.Length == 0 || Match(child._name, pattern)) && (type.Length == 0 || child.IsClass(type))) found.Add(child);
            if (recursive) child.CollectChildren(pattern, type, true, found);
        }
    }

    internal bool IsClass(string type)
    {
        for (Type? t = GetType(); t != null && t != typeof(object); t = t.BaseType)
        {
            if (t.Name == type) return true;
        }
        return false;
    }

    /// <summary>
    /// Unique-name lookups starting with '%' are not resolved here, unlike Godot's GetNode family.
    /// </summary>
    internal Node? ResolvePath(string path)
    {
        if (string.IsNullOrEmpty(path)) return null;
        Node? current = this;
        if (path.StartsWith('/'))
        {
            if (Tree == null) return null;
            current = Tree.Root;
            path = path.TrimStart('/');
            if (path == "root") return current;
            if (path.StartsWith("root/")) path = path.Substring(5);
            else return null;
        }
        foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            if (current == null) return null;
            if (part == ".") continue;
            current = part == ".." ? current._parent : current._children.Find(c => c._name == part);
        }
        return current;
    }

    internal string GetPathText() => _parent == null ? "/" + _name : _parent.GetPathText() + "/" + _name;

    internal static bool Match(string text, string pattern) => MatchAt(text, 0, pattern, 0);

    private static bool MatchAt(string text, int ti, string pattern, int pi)
    {
        while (pi < pattern.Length)
        {
            char p = pattern[pi];
            if (p == '*')
            {
                for (int k = ti; k <= text.Length; k++)
                {
                    if (MatchAt(text, k, pattern, pi + 1)) return true;
                }
                return false;
            }
            if (ti >= text.Length || (p != '?' && p != text[ti])) return false;
            ti++;
            pi++;
        }
        return ti == text.Length;
    }

    private void ValidateChildName(Node child, bool readable)
    {
        bool taken = child._name.Length == 0 || _children.Exists(c => c != child && c._name == child._name);
        if (!taken) return;
        if (!readable)
        {
            string baseName = child._name.Length == 0 ? child.GetType().Name : child._name;
            child._name = $"@{baseName}@{++_autoNameCounter}";
            return;
        }
        string stem = child._name.Length == 0 ? child.GetType().Name : child._name.TrimEnd("0123456789".ToCharArray());
        if (stem.Length == 0) stem = child._name;
        string candidate = stem;
        for (int n = 2; _children.Exists(c => c != child && c._name == candidate); n++) candidate = stem + n;
        child._name = candidate;
    }

    internal bool CanProcess()
    {
        for (Node? n = this; n != null; n = n._parent)
        {
            if (n.ProcessMode == ProcessModeEnum.Disabled) return false;
            if (n.ProcessMode != ProcessModeEnum.Inherit) return true;
        }
        return true;
    }

    internal void PropagateEnterTree(SceneTree tree)
    {
        Tree = tree;
        EnteredTree();
        SceneTree.Safely(() => { _EnterTree(); _Notification(NotificationEnterTree); });
        foreach (Node child in _children.ToArray())
        {
            if (child._parent == this && child.Tree == null) child.PropagateEnterTree(tree);
        }
    }

    internal void PropagateReady()
    {
        foreach (Node child in _children.ToArray())
        {
            if (child._parent == this && child.Tree != null) child.PropagateReady();
        }
        if (Tree == null) return;
        PostEnterTree();
        if (_readyDone) return;
        _readyDone = true;
        SceneTree.Safely(() => { _Notification(NotificationReady); _Ready(); });
    }

    internal void PropagateExitTree()
    {
        for (int i = _children.Count - 1; i >= 0; i--)
        {
            if (i < _children.Count && _children[i].Tree != null) _children[i].PropagateExitTree();
        }
        SceneTree.Safely(() => { _ExitTree(); _Notification(NotificationExitTree); });
        ExitingTree();
        Tree = null;
    }

    internal void FreeNow()
    {
        if (Freed) return;
        _parent?.RemoveChild(this);
        // No predelete notification is sent here, unlike Godot; descendants are only flagged as
        // freed and dropped from this node's child list.
        MarkFreed();
    }

    private void MarkFreed()
    {
        Freed = true;
        foreach (Node child in _children) child.MarkFreed();
        _children.Clear();
    }

    internal void CollectTree(List<Node> into)
    {
        into.Add(this);
        foreach (Node child in _children) child.CollectTree(into);
    }

    // Hooks for the engine-side work of subclasses (drawing, layout, cameras, audio, spring arms).
    internal virtual void EnteredTree() { }
    internal virtual void PostEnterTree() { }
    internal virtual void ExitingTree() { }
    internal virtual void ChildrenChanged() { }
    internal virtual void InternalPhysicsProcess(double delta) { }
    internal virtual void InternalProcess(double delta) { }
}

public class Viewport : Node
{
    public enum Msaa { Disabled = 0, Msaa2X = 1, Msaa4X = 2, Msaa8X = 3 }

    /// <summary>
    /// The window size is fixed here; in Godot the visible rect follows the real window and the
    /// project's stretch settings.
    /// </summary>
    internal static readonly Vector2 WindowSize = new(1920f, 1080f);

    internal bool InputHandled;
    internal bool GuiAccepted;
    internal Control? FocusOwner;
    internal Camera3D? CurrentCamera;
    private World3D? _world;

    internal World3D World => _world ??= new World3D(this);

    public Msaa Msaa3D { get; set; }

    public Rect2 GetVisibleRect() => new(Vector2.Zero, WindowSize);

    public Vector2 GetMousePosition() => Input.MousePosition;

    public void SetInputAsHandled() => InputHandled = true;
}

public class Window : Viewport { }

public class CanvasLayer : Node
{
    public CanvasLayer() { }
}

public class WorldEnvironment : Node
{
    public WorldEnvironment() { }

    public Environment? Environment { get; set; }
}

public class AnimationMixer : Node
{
    // Animations come from imported models; no model is loaded, so the library is empty.
    internal readonly HashSet<string> Animations = new();

    public bool HasAnimation(StringName name) => Animations.Contains(name.Text);
}

public class AnimationPlayer : AnimationMixer
{
    public float SpeedScale { get; set; } = 1f;
    public string CurrentAnimation { get; set; } = "";

    /// <summary>
    /// Only the clip name is recorded here; nothing plays or advances, and the blend, speed and
    /// from-end arguments are ignored, unlike Godot.
    /// </summary>
    public void Play(StringName? name = null, double customBlend = -1, float customSpeed = 1, bool fromEnd = false)
    {
        string clip = name?.Text ?? CurrentAnimation;
        if (!HasAnimation(clip))
        {
            GD.PushError($"Animation not found: {clip}");
            return;
        }
        CurrentAnimation = clip;
    }
}
