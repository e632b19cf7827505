// Stand-in for the Godot engine (not the engine's code): the SceneTree main loop. Besides the
// members the client calls (Root, CurrentScene, Quit), it carries the host-facing driver that a
// console host or a test uses: add a scene, run frames, send input, raise control events by path,
// and print the visible tree with what each canvas item drew.
using System.Globalization;
using System.Text;

namespace Godot;

public class SceneTree : MainLoop
{
    /// <summary>
    /// _PhysicsProcess and _Process both get this same fixed delta every frame; in Godot only the
    /// physics tick is fixed, and the process delta follows real frame time.
    /// </summary>
    private const double FrameDelta = 1.0 / 60.0;

    internal static SceneTree? Current;
    internal static long ClockUsec;

    private readonly Window _root = new();
    private readonly List<Node> _deleteQueue = new();
    private readonly List<CanvasItem> _redrawQueue = new();
    private readonly List<Container> _sortQueue = new();
    private Control? _mouseFocus;

    public SceneTree()
    {
        Current = this;
        ClockUsec = 0;
        Input.Reset();
        _root.Name = "root";
        _root.PropagateEnterTree(this);
        _root.PropagateReady();
    }

    public Window Root => _root;
    public Node? CurrentScene { get; set; }

    // Host-facing state: frames run so far, and whether Quit was called (with its exit code).
    public long FrameCount { get; private set; }
    public bool IsQuitting { get; private set; }
    public int ExitCode { get; private set; }

    /// <summary>
    /// Godot's Quit ends the main loop and exits the program; here it only records the flag and the
    /// code, and RunFrames starts no more frames once the flag is set.
    /// </summary>
    public void Quit(int exitCode = 0)
    {
        IsQuitting = true;
        ExitCode = exitCode;
    }

    // ---- host-facing driver ----

    // Adds a scene root under the root window; it becomes the current scene and enters the tree.
    public void AddScene(Node scene)
    {
        CurrentScene = scene;
        _root.AddChild(scene);
        FlushSorts();
    }

    // Each frame: one fixed 60 Hz physics tick, then process, then redraws, then the queued frees.
    public void RunFrames(int count = 1)
    {
        for (int i = 0; i < count && !IsQuitting; i++)
        {
            ClockUsec = (FrameCount + 1) * 1_000_000 / 60;
            foreach (Node n in Snapshot())
            {
                if (n.Tree != this || !n.CanProcess()) continue;
                Safely(() => { n.InternalPhysicsProcess(FrameDelta); n._PhysicsProcess(FrameDelta); });
            }
            FlushSorts();
            foreach (Node n in Snapshot())
            {
                if (n.Tree != this || !n.CanProcess()) continue;
                Safely(() => { n.InternalProcess(FrameDelta); n._Process(FrameDelta); });
            }
            FlushSorts();
            FlushRedraws();
            FlushDeletes();
            FrameCount++;
        }
    }

    // Frees every scene under the root, so each node leaves the tree (_ExitTree) as on quitting.
    public void Shutdown()
    {
        foreach (Node child in _root.ChildList.Reverse().ToList()) Safely(child.FreeNow);
        FlushDeletes();
        CurrentScene = null;
    }

    // Routes an event as the engine does: _Input on every node (reverse tree order), then the GUI
    // (the control under the mouse, or the focused control for keys), then _UnhandledInput.
    public void PushInput(InputEvent @event) => Dispatch(@event, null);

    public void PressKey(Key key) => PushInput(new InputEventKey { Keycode = key, PhysicalKeycode = key, Pressed = true });
    public void ReleaseKey(Key key) => PushInput(new InputEventKey { Keycode = key, PhysicalKeycode = key, Pressed = false });

    public void TapKey(Key key)
    {
        PressKey(key);
        RunFrames(1);
        ReleaseKey(key);
    }

    public void MoveMouse(Vector2 position) =>
        PushInput(new InputEventMouseMotion { Position = position, Relative = position - Input.MousePosition });

    public void SetMouseButton(MouseButton button, bool pressed) =>
        PushInput(new InputEventMouseButton { ButtonIndex = button, Pressed = pressed, Position = Input.MousePosition });

    public void SetJoyButton(JoyButton button, bool pressed) => PushInput(new InputEventJoypadButton { ButtonIndex = button, Pressed = pressed });

    public void TapJoyButton(JoyButton button)
    {
        SetJoyButton(button, true);
        RunFrames(1);
        SetJoyButton(button, false);
    }

    public void SetJoyAxis(JoyAxis axis, float value) =>
        PushInput(new InputEventJoypadMotion { Axis = axis, AxisValue = Math.Clamp(value, -1f, 1f) });

    // A mouse press and release addressed to this control at its local position.
    public void Click(Control control, Vector2 localPosition, MouseButton button = MouseButton.Left)
    {
        FlushSorts();
        Vector2 global = control.GetGlobalRect().Position + localPosition;
        Dispatch(new InputEventMouseButton { ButtonIndex = button, Pressed = true, Position = global }, control);
        Dispatch(new InputEventMouseButton { ButtonIndex = button, Pressed = false, Position = global }, control);
    }

    // A path from the root ("/root/A/B" or "A/B"), from the current scene, or a node name found
    // anywhere under the root (the first in tree order), optionally followed by "/rest/of/path".
    public Node? FindNode(string path)
    {
        if (string.IsNullOrWhiteSpace(path)) return null;
        Node? found = _root.ResolvePath(path) ?? (path.StartsWith('/') ? null : CurrentScene?.ResolvePath(path));
        if (found != null) return found;
        string[] parts = path.Trim('/').Split('/', 2);
        Node? first = Snapshot().Find(n => n.NameText == parts[0]);
        return first == null || parts.Length == 1 ? first : first.ResolvePath(parts[1]);
    }

    public IReadOnlyList<string> DrawnStrings(CanvasItem item) => item.DrawnStrings.ToList();
    public int DrawnShapeCount(CanvasItem item) => item.DrawnShapes;

    // The visible nodes under a node (default: the root): name, class, text, rect or position, drawing.
    public string Describe(Node? node = null)
    {
        FlushSorts();
        var sb = new StringBuilder();
        DescribeNode(node ?? _root, 0, sb);
        return sb.ToString().TrimEnd('\n');
    }

    // One command line as the host reads it; returns an acknowledgement, the tree, or "error: ...".
    public string RunCommand(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith('#')) return "";
        try
        {
            return Command(words[0].ToLowerInvariant(), words, line.Trim());
        }
        catch (Exception e)
        {
            return $"error: {e.GetType().Name}: {e.Message}";
        }
    }

    private string Command(string verb, string[] w, string line)
    {
        switch (verb)
        {
            case "frames":
                RunFrames(int.Parse(Arg(w, 1), CultureInfo.InvariantCulture));
                return $"ok frames {w[1]} (frame {FrameCount})";
            case "key":
            case "hold":
            case "release":
                if (!TryParseKey(Arg(w, 1), out Key key)) return $"error: unknown key '{w[1]}'";
                if (verb == "key") TapKey(key);
                else if (verb == "hold") PressKey(key);
                else ReleaseKey(key);
                return $"ok {verb} {key}";
            case "mouse":
                MoveMouse(new Vector2(Num(Arg(w, 1)), Num(Arg(w, 2))));
                return $"ok mouse {Input.MousePosition.Format()}";
            case "mousebutton":
                if (!TryMouseButton(Arg(w, 1), out MouseButton mb)) return $"error: unknown mouse button '{w[1]}'";
                string state = Arg(w, 2).ToLowerInvariant();
                if (state != "down" && state != "up") return "error: mousebutton needs down or up";
                SetMouseButton(mb, state == "down");
                return $"ok mousebutton {mb} {state}";
            case "joy":
                if (!Enum.TryParse(Arg(w, 1), true, out JoyButton jb) || !Enum.IsDefined(jb)) return $"error: unknown joypad button '{w[1]}'";
                TapJoyButton(jb);
                return $"ok joy {jb}";
            case "axis":
                if (!Enum.TryParse(Arg(w, 1), true, out JoyAxis axis) || !Enum.IsDefined(axis)) return $"error: unknown joypad axis '{w[1]}'";
                SetJoyAxis(axis, Num(Arg(w, 2)));
                return $"ok axis {axis} {Fmt.F(Input.GetJoyAxis(0, axis))}";
            case "press":
                return WithNode<BaseButton>(w, b =>
                {
                    if (b.Disabled) return "error: the button is disabled";
                    b.EmitPressed();
                    return "ok press";
                });
            case "toggle":
                return WithNode<BaseButton>(w, b =>
                {
                    string on = Arg(w, 2).ToLowerInvariant();
                    if (on != "on" && on != "off") return "error: toggle needs on or off";
                    b.EmitToggled(on == "on");
                    return $"ok toggle {on}";
                });
            case "select":
                return WithNode<OptionButton>(w, o =>
                {
                    int index = int.Parse(Arg(w, 2), CultureInfo.InvariantCulture);
                    if (index < 0 || index >= o.ItemCount) return $"error: no item {index} ({o.ItemCount} items)";
                    o.EmitItemSelected(index);
                    return $"ok select \"{o.Text}\"";
                });
            case "slide":
                return WithNode<Range>(w, r => { r.EmitValueChanged(double.Parse(Arg(w, 2), CultureInfo.InvariantCulture)); return $"ok slide {r.Value.ToString(CultureInfo.InvariantCulture)}"; });
            case "type":
                return WithNode<LineEdit>(w, e => { e.EmitTextSubmitted(Rest(line, 2)); return "ok type"; });
            case "meta":
                return WithNode<RichTextLabel>(w, r => { r.EmitMetaClicked(Rest(line, 2)); return "ok meta"; });
            case "click":
                return WithNode<Control>(w, c =>
                {
                    MouseButton button = MouseButton.Left;
                    if (w.Length > 4 && !TryMouseButton(w[4], out button)) return $"error: unknown mouse button '{w[4]}'";
                    Click(c, new Vector2(Num(Arg(w, 2)), Num(Arg(w, 3))), button);
                    return $"ok click {button}";
                });
            case "tree":
                if (w.Length < 2) return Describe();
                Node? node = FindNode(w[1]);
                return node == null ? $"error: no node '{w[1]}'" : Describe(node);
            case "quit":
                Quit();
                return "ok quit";
            default:
                return $"error: unknown command '{w[0]}'";
        }
    }

    private string WithNode<T>(string[] w, Func<T, string> action) where T : Node
    {
        Node? node = FindNode(Arg(w, 1));
        if (node == null) return $"error: no node '{w[1]}'";
        if (node is not T typed) return $"error: '{w[1]}' is a {node.GetType().Name}, not a {typeof(T).Name}";
        return action(typed) + " " + node.GetPathText();
    }

    private static string Arg(string[] w, int i) => i < w.Length ? w[i] : throw new ArgumentException($"'{w[0]}' needs more arguments");

    private static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // The text after the first n words of the line.
    private static string Rest(string line, int n)
    {
        string rest = line.Trim();
        for (int i = 0; i < n; i++)
        {
            int k = rest.IndexOf(' ');
            rest = k < 0 ? "" : rest.Substring(k + 1).TrimStart();
        }
        return rest;
    }

    private static bool TryParseKey(string name, out Key key)
    {
        if (name.Length == 1 && char.IsDigit(name[0])) name = "Key" + name;
        return Enum.TryParse(name, true, out key) && !int.TryParse(name, out _) && Enum.IsDefined(key);
    }

    private static bool TryMouseButton(string name, out MouseButton button) =>
        Enum.TryParse(name, true, out button) && !int.TryParse(name, out _) && Enum.IsDefined(button);

    // ---- engine internals ----

    internal void QueueDelete(Node node) => _deleteQueue.Add(node);
    internal void QueueRedraw(CanvasItem item) => _redrawQueue.Add(item);
    internal void QueueSort(Container container) => _sortQueue.Add(container);

    internal List<Node> Snapshot()
    {
        var list = new List<Node>();
        _root.CollectTree(list);
        return list;
    }

    /// <summary>
    /// _ShortcutInput and _UnhandledKeyInput, which Godot calls between the GUI step and
    /// _UnhandledInput, are never called here.
    /// </summary>
    private void Dispatch(InputEvent ev, Control? guiTarget)
    {
        Input.Parse(ev);
        FlushSorts();
        _root.InputHandled = false;
        List<Node> nodes = Snapshot();
        for (int i = nodes.Count - 1; i >= 0 && !_root.InputHandled; i--)
        {
            Node n = nodes[i];
            if (n.Tree == this && n.CanProcess()) Safely(() => n._Input(ev));
        }
        if (!_root.InputHandled) GuiInput(ev, guiTarget);
        for (int i = nodes.Count - 1; i >= 0 && !_root.InputHandled; i--)
        {
            Node n = nodes[i];
            if (n.Tree == this && n.CanProcess()) Safely(() => n._UnhandledInput(ev));
        }
    }

    private void GuiInput(InputEvent ev, Control? target)
    {
        bool isMouse = ev is InputEventMouse;
        Vector2 global = ev is InputEventMouse m ? m.Position : Vector2.Zero;
        switch (ev)
        {
            case InputEventMouseButton mb:
                target ??= mb.Pressed ? FindControlAt(_root, global) : _mouseFocus ?? FindControlAt(_root, global);
                _mouseFocus = mb.Pressed ? target : null;
                break;
            case InputEventMouseMotion:
                target ??= _mouseFocus ?? FindControlAt(_root, global);
                break;
            case InputEventKey:
            case InputEventJoypadButton:
            case InputEventJoypadMotion:
                target ??= _root.FocusOwner;
                break;
            default:
                return;
        }
        _root.GuiAccepted = false;
        for (Control? c = target; c != null; c = c.GetParent() as Control)
        {
            if (c.Tree != this || !c.IsVisibleInTree() || !c.CanProcess()) break;
            InputEvent local = ev;
            if (isMouse)
            {
                local = ev.Copy();
                ((InputEventMouse)local).Position = global - c.GetGlobalRect().Position;
            }
            if (!isMouse || c.MouseFilter != Control.MouseFilterEnum.Ignore)
            {
                Control current = c;
                Safely(() => current._GuiInput(local));
                if (!_root.GuiAccepted) Safely(() => current.BuiltinGuiInput(local));
            }
            if (_root.GuiAccepted || (isMouse && c.MouseFilter == Control.MouseFilterEnum.Stop))
            {
                _root.InputHandled = true;
                break;
            }
            if (!isMouse) break;
        }
    }

    // The topmost visible control under a point that takes mouse input (last drawn first).
    private static Control? FindControlAt(Node node, Vector2 point)
    {
        if (node is CanvasItem { Visible: false }) return null;
        IReadOnlyList<Node> children = node.ChildList;
        for (int i = children.Count - 1; i >= 0; i--)
        {
            if (FindControlAt(children[i], point) is { } hit) return hit;
        }
        return node is Control c && c.MouseFilter != Control.MouseFilterEnum.Ignore && c.CanProcess() && c.GetGlobalRect().HasPoint(point) ? c : null;
    }

    private void FlushSorts()
    {
        for (int guard = 0; guard < 32 && _sortQueue.Count > 0; guard++)
        {
            List<Container> batch = _sortQueue.OrderBy(Depth).ToList();
            _sortQueue.Clear();
            foreach (Container c in batch) Safely(c.RunSort);
        }
    }

    private void FlushRedraws()
    {
        for (int guard = 0; guard < 8 && _redrawQueue.Count > 0; guard++)
        {
            List<CanvasItem> batch = _redrawQueue.ToList();
            _redrawQueue.Clear();
            foreach (CanvasItem item in batch) item.RunDraw();
        }
    }

    private void FlushDeletes()
    {
        while (_deleteQueue.Count > 0)
        {
            List<Node> batch = _deleteQueue.ToList();
            _deleteQueue.Clear();
            foreach (Node n in batch) Safely(n.FreeNow);
        }
    }

    private static int Depth(Node node)
    {
        int depth = 0;
        for (Node? p = node.GetParent(); p != null; p = p.GetParent()) depth++;
        return depth;
    }

    // As the engine does, an exception in a script callback is reported and the loop goes on.
    internal static void Safely(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            string[] trace = (e.StackTrace ?? "").Split('\n');
            Console.Error.WriteLine($"ERROR: {e.GetType().Name}: {e.Message}\n{string.Join('\n', trace.Take(4))}");
        }
    }

    private static void DescribeNode(Node node, int depth, StringBuilder sb)
    {
        sb.Append(' ', depth * 2).Append(node.NameText).Append(" (").Append(node.GetType().Name).Append(')');
        switch (node)
        {
            case Label l: sb.Append(" text=\"").Append(l.Text.Replace('\n', '|')).Append('"'); break;
            case Button b: sb.Append(" text=\"").Append(b.Text).Append('"'); break;
            case LineEdit e: sb.Append(" text=\"").Append(e.Text).Append('"'); break;
            case RichTextLabel r: sb.Append(" text=\"").Append(Tail(r.ParsedText.Replace('\n', '|'), 200)).Append('"'); break;
            case Label3D l3: sb.Append(" text=\"").Append(l3.Text.Replace('\n', '|')).Append('"'); break;
            case Range r: sb.Append(" value=").Append(r.Value.ToString(CultureInfo.InvariantCulture)); break;
            case AudioStreamPlayer a: sb.Append(" played=").Append(a.FramesPlayed).Append(" frames"); break;
        }
        if (node is BaseButton { ToggleMode: true } tb) sb.Append(tb.ButtonPressed ? " [on]" : " [off]");
        if (node is BaseButton { Disabled: true }) sb.Append(" [disabled]");
        if (node is Control c)
        {
            Rect2 r = c.GetGlobalRect();
            sb.Append(" rect=").Append(r.Position.Format()).Append('+').Append(r.Size.Format());
        }
        if (node is Node3D s) sb.Append(" pos=").Append(s.Position.Format());
        if (node is MeshInstance3D { Mesh: ImmediateMesh { Vertices.Count: > 0 } im }) sb.Append(" vertices=").Append(im.Vertices.Count);
        if (node is AudioStreamPlayer { Playing: true } || node is AudioStreamPlayer3D { Playing: true }) sb.Append(" [playing]");
        if (node is CanvasItem ci && (ci.DrawnStrings.Count > 0 || ci.DrawnShapes > 0))
        {
            sb.Append(" drew:");
            foreach (string text in ci.DrawnStrings) sb.Append(" \"").Append(text.Replace('\n', '|')).Append('"');
            sb.Append(" +").Append(ci.DrawnShapes).Append(" shapes");
        }
        sb.Append('\n');
        foreach (Node child in node.ChildList)
        {
            if (child is CanvasItem { Visible: false } || child is Node3D { Visible: false }) continue;
            DescribeNode(child, depth + 1, sb);
        }
    }

    private static string Tail(string text, int max) => text.Length <= max ? text : "..." + text.Substring(text.Length - max);
}
