// Stand-in for the Godot engine (not the engine's code): canvas items and GUI controls. Draw calls
// are recorded (strings and a count of shapes) instead of rendered; anchors, offsets, minimum sizes
// and container layout follow the engine's rules in a simple form so click coordinates make sense.
namespace Godot;

public enum HorizontalAlignment { Left = 0, Center = 1, Right = 2 }

public class TextServer : RefCounted
{
    public enum AutowrapMode { Off = 0, WordSmart = 3 }
    public enum Direction { Auto = 0 }
    [Flags] public enum JustificationFlag { Kashida = 1, WordBound = 2 }
    public enum Orientation { Horizontal = 0 }
}

public class CanvasItem : Node
{
    private bool _visible = true;
    private bool _drawing;
    private bool _reportedOutsideDraw;
    internal bool RedrawQueued;
    internal readonly List<string> DrawnStrings = new();
    internal int DrawnShapes;

    public bool Visible
    {
        get => _visible;
        set
        {
            if (_visible == value) return;
            _visible = value;
            if (value && Tree != null) QueueRedrawVisible(this);
            VisibilityChanged();
        }
    }

    public Color Modulate { get; set; } = new(1f, 1f, 1f, 1f);

    public virtual void _Draw() { }

    public void QueueRedraw()
    {
        if (Tree == null || RedrawQueued) return;
        RedrawQueued = true;
        Tree.QueueRedraw(this);
    }

    public Rect2 GetViewportRect() => new(Vector2.Zero, Viewport.WindowSize);

    public Vector2 GetGlobalMousePosition() => Input.MousePosition;

    public void MoveToFront() => GetParent()?.MoveChildToEnd(this);

    public void DrawLine(Vector2 from, Vector2 to, Color color, float width = -1f, bool antialiased = false) => Shape();
    public void DrawRect(Rect2 rect, Color color, bool filled = true, float width = -1f, bool antialiased = false) => Shape();
    public void DrawRect(Rect2 rect, Color color, bool filled, float width) => Shape();
    public void DrawCircle(Vector2 position, float radius, Color color) => Shape();

    public void DrawArc(Vector2 center, float radius, float startAngle, float endAngle, int pointCount, Color color, float width = -1f, bool antialiased = false) => Shape();

    public void DrawString(Font font, Vector2 pos, string text, HorizontalAlignment alignment = HorizontalAlignment.Left,
        float width = -1f, int fontSize = 16, Color? modulate = null,
        TextServer.JustificationFlag justificationFlags = TextServer.JustificationFlag.Kashida | TextServer.JustificationFlag.WordBound,
        TextServer.Direction direction = TextServer.Direction.Auto, TextServer.Orientation orientation = TextServer.Orientation.Horizontal)
    {
        if (CanDraw()) DrawnStrings.Add(text);
    }

    private void Shape()
    {
        if (CanDraw()) DrawnShapes++;
    }

    private bool CanDraw()
    {
        if (_drawing) return true;
        // Only the first drawing call outside _Draw pushes an error for this item, and later ones
        // are dropped without a message. Godot reports every such call.
        if (!_reportedOutsideDraw)
        {
            _reportedOutsideDraw = true;
            GD.PushError($"Drawing is only allowed inside _Draw() ({NameText}).");
        }
        return false;
    }

    internal bool IsVisibleInTree()
    {
        for (CanvasItem? c = this; c != null; c = c.GetParent() as CanvasItem)
        {
            if (!c._visible) return false;
        }
        return true;
    }

    internal void RunDraw()
    {
        DrawnStrings.Clear();
        DrawnShapes = 0;
        if (Tree != null && IsVisibleInTree())
        {
            _drawing = true;
            SceneTree.Safely(_Draw);
            _drawing = false;
        }
        RedrawQueued = false;
    }

    private static void QueueRedrawVisible(Node node)
    {
        if (node is CanvasItem ci)
        {
            if (!ci._visible) return;
            ci.QueueRedraw();
        }
        foreach (Node child in node.ChildList) QueueRedrawVisible(child);
    }

    internal override void EnteredTree() => QueueRedraw();

    internal virtual void VisibilityChanged() { }
}

public class Control : CanvasItem
{
    public enum FocusModeEnum { None = 0, All = 2 }
    public enum LayoutPreset { BottomLeft = 2, CenterBottom = 7, Center = 8, FullRect = 15 }
    public enum LayoutPresetMode { Minsize = 0 }
    public enum MouseFilterEnum { Stop = 0, Pass = 1, Ignore = 2 }
    [Flags] public enum SizeFlags { Fill = 1, Expand = 2, ExpandFill = Fill | Expand }

    public const long NotificationResized = 40;

    private readonly float[] _anchor = new float[4];
    private readonly float[] _offset = new float[4];
    private Vector2 _pos;
    private Vector2 _size;
    private Vector2 _customMinimumSize;
    private readonly Dictionary<string, int> _themeConstants = new();
    private readonly Dictionary<string, int> _themeFontSizes = new();
    private readonly Dictionary<string, Color> _themeColors = new();
    private readonly Dictionary<string, StyleBox> _themeStyleboxes = new();

    public Control() { }

    public MouseFilterEnum MouseFilter { get; set; } = MouseFilterEnum.Stop;
    public FocusModeEnum FocusMode { get; set; } = FocusModeEnum.None;
    public SizeFlags SizeFlagsHorizontal { get; set; } = SizeFlags.Fill;
    public SizeFlags SizeFlagsVertical { get; set; } = SizeFlags.Fill;
    public int LayoutMode { get; set; }

    public float AnchorRight { get => _anchor[2]; set => SetAnchor(2, value); }
    public float AnchorBottom { get => _anchor[3]; set => SetAnchor(3, value); }
    public float OffsetLeft { get => _offset[0]; set => SetOffset(0, value); }
    public float OffsetTop { get => _offset[1]; set => SetOffset(1, value); }
    public float OffsetRight { get => _offset[2]; set => SetOffset(2, value); }
    public float OffsetBottom { get => _offset[3]; set => SetOffset(3, value); }

    public Vector2 Position
    {
        get => _pos;
        set { ComputeOffsets(value, _size); UpdateRect(); }
    }

    public Vector2 Size
    {
        get => _size;
        set { ComputeOffsets(_pos, value.Max(CombinedMinimumSize())); UpdateRect(); }
    }

    public Vector2 CustomMinimumSize
    {
        get => _customMinimumSize;
        set { _customMinimumSize = value; MinimumSizeChanged(); }
    }

    public virtual void _GuiInput(InputEvent @event) { }

    public void AcceptEvent()
    {
        if (Tree == null) return;
        Tree.Root.GuiAccepted = true;
        Tree.Root.InputHandled = true;
    }

    public Rect2 GetGlobalRect()
    {
        Vector2 pos = _pos;
        // Only the positions of Control ancestors are added, and scale, rotation and any
        // non-Control parent are ignored. Godot builds the global rectangle from the full global
        // transform.
        for (Node? p = GetParent(); p is Control c; p = c.GetParent()) pos += c._pos;
        return new Rect2(pos, _size);
    }

    public bool HasFocus() => Tree != null && Tree.Root.FocusOwner == this;

    public void GrabFocus()
    {
        if (Tree == null) { GD.PushError("GrabFocus: the control is not inside the tree."); return; }
        if (FocusMode == FocusModeEnum.None) { GD.PushWarning("This control can't grab focus. Use set_focus_mode() to allow a control to get focus."); return; }
        Tree.Root.FocusOwner = this;
    }

    public void ReleaseFocus()
    {
        if (HasFocus()) Tree!.Root.FocusOwner = null;
    }

    public void AddThemeColorOverride(StringName name, Color color) { _themeColors[name.Text] = color; QueueRedraw(); }
    public void AddThemeStyleboxOverride(StringName name, StyleBox stylebox) { _themeStyleboxes[name.Text] = stylebox; MinimumSizeChanged(); }
    public void AddThemeConstantOverride(StringName name, int constant) { _themeConstants[name.Text] = constant; MinimumSizeChanged(); }
    public void AddThemeFontSizeOverride(StringName name, int fontSize) { _themeFontSizes[name.Text] = fontSize; MinimumSizeChanged(); }

    internal int ThemeConstant(string name, int fallback) => _themeConstants.TryGetValue(name, out int v) ? v : fallback;
    internal int FontSize => _themeFontSizes.TryGetValue("font_size", out int v) ? v : 16;
    internal float PanelMargin => _themeStyleboxes.TryGetValue("panel", out StyleBox? sb) ? sb.ContentMargin : 0f;

    public void SetAnchorsPreset(LayoutPreset preset, bool keepOffsets = false)
    {
        var (l, t, r, b) = PresetAnchors(preset);
        Vector2 parent = ParentAnchorSize();
        float[] edge = new float[4];
        for (int i = 0; i < 4; i++) edge[i] = _offset[i] + _anchor[i] * (i % 2 == 0 ? parent.X : parent.Y);
        _anchor[0] = l; _anchor[1] = t; _anchor[2] = r; _anchor[3] = b;
        if (!keepOffsets)
        {
            for (int i = 0; i < 4; i++) _offset[i] = edge[i] - _anchor[i] * (i % 2 == 0 ? parent.X : parent.Y);
        }
        UpdateRect();
    }

    public void SetAnchorsAndOffsetsPreset(LayoutPreset preset, LayoutPresetMode resizeMode = LayoutPresetMode.Minsize, int margin = 0)
    {
        SetAnchorsPreset(preset);
        Vector2 size = CombinedMinimumSize();
        Vector2 parent = ParentAnchorSize();
        float[] edge = new float[4];
        for (int axis = 0; axis < 2; axis++)
        {
            float range = axis == 0 ? parent.X : parent.Y;
            float len = axis == 0 ? size.X : size.Y;
            float anchor = _anchor[axis];
            float begin = anchor == 0f ? margin : anchor == 1f ? range - len - margin : range * 0.5f - len * 0.5f;
            float end = _anchor[axis + 2] == 1f && anchor == 0f ? range - margin : begin + len;
            edge[axis] = begin;
            edge[axis + 2] = end;
        }
        for (int i = 0; i < 4; i++) _offset[i] = edge[i] - _anchor[i] * (i % 2 == 0 ? parent.X : parent.Y);
        UpdateRect();
    }

    private static (float, float, float, float) PresetAnchors(LayoutPreset preset) => preset switch
    {
        LayoutPreset.BottomLeft => (0f, 1f, 0f, 1f),
        LayoutPreset.CenterBottom => (0.5f, 1f, 0.5f, 1f),
        LayoutPreset.Center => (0.5f, 0.5f, 0.5f, 0.5f),
        _ => (0f, 0f, 1f, 1f),
    };

    // Setting an anchor keeps the control's rectangle (the offsets follow), as the engine does by default.
    private void SetAnchor(int side, float value)
    {
        Vector2 parent = ParentAnchorSize();
        float range = side % 2 == 0 ? parent.X : parent.Y;
        float edge = _offset[side] + _anchor[side] * range;
        int opposite = (side + 2) % 4;
        float oppositeEdge = _offset[opposite] + _anchor[opposite] * range;
        _anchor[side] = value;
        if ((side < 2 && _anchor[side] > _anchor[opposite]) || (side >= 2 && _anchor[side] < _anchor[opposite])) _anchor[opposite] = value;
        _offset[side] = edge - _anchor[side] * range;
        _offset[opposite] = oppositeEdge - _anchor[opposite] * range;
        UpdateRect();
    }

    private void SetOffset(int side, float value)
    {
        _offset[side] = value;
        UpdateRect();
    }

    private void ComputeOffsets(Vector2 pos, Vector2 size)
    {
        Vector2 parent = ParentAnchorSize();
        _offset[0] = pos.X - _anchor[0] * parent.X;
        _offset[1] = pos.Y - _anchor[1] * parent.Y;
        _offset[2] = pos.X + size.X - _anchor[2] * parent.X;
        _offset[3] = pos.Y + size.Y - _anchor[3] * parent.Y;
    }

    // The rectangle anchors refer to: the parent control, else the viewport; nothing outside the tree.
    private Vector2 ParentAnchorSize()
    {
        if (Tree == null) return Vector2.Zero;
        return GetParent() is Control parent ? parent._size : Viewport.WindowSize;
    }

    internal void SetRect(Vector2 pos, Vector2 size)
    {
        ComputeOffsets(pos, size);
        UpdateRect();
    }

    internal void UpdateRect()
    {
        Vector2 parent = ParentAnchorSize();
        var pos = new Vector2(_offset[0] + _anchor[0] * parent.X, _offset[1] + _anchor[1] * parent.Y);
        var end = new Vector2(_offset[2] + _anchor[2] * parent.X, _offset[3] + _anchor[3] * parent.Y);
        Vector2 size = (end - pos).Max(CombinedMinimumSize());
        bool resized = size.X != _size.X || size.Y != _size.Y;
        _pos = pos;
        _size = size;
        if (!resized || Tree == null) return;
        SceneTree.Safely(() => _Notification((int)NotificationResized));
        QueueRedraw();
        foreach (Node child in ChildList)
        {
            if (child is Control c) c.UpdateRect();
        }
        if (this is Container container) container.QueueSort();
    }

    internal Vector2 CombinedMinimumSize() => _customMinimumSize.Max(MinimumSize());

    internal virtual Vector2 MinimumSize() => Vector2.Zero;

    internal void MinimumSizeChanged()
    {
        UpdateRect();
        if (GetParent() is Container parent)
        {
            parent.QueueSort();
            parent.MinimumSizeChanged();
        }
    }

    internal Vector2 TextSize(string text)
    {
        string[] lines = text.Split('\n');
        int longest = lines.Max(l => l.Length);
        // Text is measured with no font: each character of the longest line counts 0.6 × font
        // size, and each line one font size. For "abc\nde" at size 16 that gives 28.8 by 32. Godot
        // shapes the text with the actual font.
        return new Vector2(longest * FontSize * 0.6f, lines.Length * FontSize);
    }

    internal override void PostEnterTree() => UpdateRect();

    internal override void VisibilityChanged()
    {
        if (GetParent() is Container parent) parent.QueueSort();
    }

    internal override void ExitingTree()
    {
        if (Tree != null && Tree.Root.FocusOwner == this) Tree.Root.FocusOwner = null;
    }

    // The engine's own handling of an event after _GuiInput (buttons react to clicks).
    internal virtual void BuiltinGuiInput(InputEvent ev) { }
}

public class Container : Control
{
    private bool _sortQueued;

    public Container() { MouseFilter = MouseFilterEnum.Pass; }

    internal void QueueSort()
    {
        if (Tree == null || _sortQueued) return;
        _sortQueued = true;
        Tree.QueueSort(this);
    }

    internal void RunSort()
    {
        _sortQueued = false;
        if (Tree != null) SortChildren();
    }

    internal override void ChildrenChanged()
    {
        QueueSort();
        MinimumSizeChanged();
    }

    internal override void EnteredTree()
    {
        base.EnteredTree();
        QueueSort();
    }

    internal List<Control> LayoutChildren() => ChildList.OfType<Control>().Where(c => c.Visible).ToList();

    internal virtual void SortChildren()
    {
        // A plain Container here stretches every visible child over its whole rectangle. Godot's
        // Container places nothing by itself and leaves layout to subclasses or to code handling
        // sort_children.
        foreach (Control c in LayoutChildren()) c.SetRect(Vector2.Zero, Size);
    }

    internal override Vector2 MinimumSize()
    {
        Vector2 min = Vector2.Zero;
        foreach (Control c in LayoutChildren()) min = min.Max(c.CombinedMinimumSize());
        return min;
    }
}

public class BoxContainer : Container
{
    internal virtual bool Vertical => false;

    private int Separation => ThemeConstant("separation", 4);

    internal override void SortChildren()
    {
        List<Control> children = LayoutChildren();
        if (children.Count == 0) return;
        float along = Vertical ? Size.Y : Size.X;
        float cross = Vertical ? Size.X : Size.Y;
        float total = Separation * (children.Count - 1);
        int expanding = 0;
        foreach (Control c in children)
        {
            Vector2 min = c.CombinedMinimumSize();
            total += Vertical ? min.Y : min.X;
            if (((Vertical ? c.SizeFlagsVertical : c.SizeFlagsHorizontal) & SizeFlags.Expand) != 0) expanding++;
        }
        // Extra length is split evenly among expanding children. Godot weights the split by each
        // child's stretch ratio, which has no counterpart here, so results match only when every
        // ratio is the default 1.
        float extra = expanding > 0 ? MathF.Max(0f, along - total) / expanding : 0f;
        float cursor = 0f;
        foreach (Control c in children)
        {
            Vector2 min = c.CombinedMinimumSize();
            bool expand = ((Vertical ? c.SizeFlagsVertical : c.SizeFlagsHorizontal) & SizeFlags.Expand) != 0;
            bool fill = ((Vertical ? c.SizeFlagsHorizontal : c.SizeFlagsVertical) & SizeFlags.Fill) != 0;
            float len = (Vertical ? min.Y : min.X) + (expand ? extra : 0f);
            float width = fill ? cross : (Vertical ? min.X : min.Y);
            if (Vertical) c.SetRect(new Vector2(0f, cursor), new Vector2(width, len));
            else c.SetRect(new Vector2(cursor, 0f), new Vector2(len, width));
            cursor += len + Separation;
        }
    }

    internal override Vector2 MinimumSize()
    {
        List<Control> children = LayoutChildren();
        float along = Separation * Math.Max(0, children.Count - 1), cross = 0f;
        foreach (Control c in children)
        {
            Vector2 min = c.CombinedMinimumSize();
            along += Vertical ? min.Y : min.X;
            cross = MathF.Max(cross, Vertical ? min.X : min.Y);
        }
        return Vertical ? new Vector2(cross, along) : new Vector2(along, cross);
    }
}

public class VBoxContainer : BoxContainer
{
    public VBoxContainer() { }

    internal override bool Vertical => true;
}

public class HBoxContainer : BoxContainer
{
    public HBoxContainer() { }
}

public class GridContainer : Container
{
    public GridContainer() { }

    public int Columns { get; set; } = 1;

    private (float[] Widths, float[] Heights) Cells(List<Control> children)
    {
        int columns = Math.Max(1, Columns);
        var widths = new float[Math.Min(columns, children.Count)];
        var heights = new float[(children.Count + columns - 1) / columns];
        for (int i = 0; i < children.Count; i++)
        {
            Vector2 min = children[i].CombinedMinimumSize();
            widths[i % columns] = MathF.Max(widths[i % columns], min.X);
            heights[i / columns] = MathF.Max(heights[i / columns], min.Y);
        }
        return (widths, heights);
    }

    internal override void SortChildren()
    {
        List<Control> children = LayoutChildren();
        var (widths, heights) = Cells(children);
        int columns = Math.Max(1, Columns);
        float hsep = ThemeConstant("h_separation", 4), vsep = ThemeConstant("v_separation", 4);
        for (int i = 0; i < children.Count; i++)
        {
            int col = i % columns, row = i / columns;
            float x = widths.Take(col).Sum() + hsep * col;
            float y = heights.Take(row).Sum() + vsep * row;
            // Cells get only the largest minimum size in their column and row. Godot also gives
            // leftover space to columns and rows whose children have the Expand flag, which never
            // happens here.
            children[i].SetRect(new Vector2(x, y), new Vector2(widths[col], heights[row]));
        }
    }

    internal override Vector2 MinimumSize()
    {
        var (widths, heights) = Cells(LayoutChildren());
        float hsep = ThemeConstant("h_separation", 4), vsep = ThemeConstant("v_separation", 4);
        return new Vector2(widths.Sum() + hsep * Math.Max(0, widths.Length - 1), heights.Sum() + vsep * Math.Max(0, heights.Length - 1));
    }
}

public class CenterContainer : Container
{
    public CenterContainer() { }

    internal override void SortChildren()
    {
        foreach (Control c in LayoutChildren())
        {
            Vector2 min = c.CombinedMinimumSize();
            c.SetRect(new Vector2(MathF.Floor((Size.X - min.X) * 0.5f), MathF.Floor((Size.Y - min.Y) * 0.5f)), min);
        }
    }
}

public class PanelContainer : Container
{
    public PanelContainer() { MouseFilter = MouseFilterEnum.Stop; }

    internal override void SortChildren()
    {
        float m = PanelMargin;
        foreach (Control c in LayoutChildren()) c.SetRect(new Vector2(m, m), Size - new Vector2(m * 2f, m * 2f));
    }

    internal override Vector2 MinimumSize() => base.MinimumSize() + new Vector2(PanelMargin * 2f, PanelMargin * 2f);
}

public class ScrollContainer : Container
{
    public ScrollContainer() { }

    internal override void SortChildren()
    {
        foreach (Control c in LayoutChildren()) c.SetRect(Vector2.Zero, c.CombinedMinimumSize().Max(Size));
    }

    internal override Vector2 MinimumSize() => Vector2.Zero;
}

// Shows the first tab (child) below its tab bar; the tab titles are the children's names.
public class TabContainer : Container
{
    /// <summary>
    /// The tab bar height is fixed here, while Godot derives it from the theme and font.
    /// </summary>
    private const float TabBarHeight = 31f;

    public TabContainer() { MouseFilter = MouseFilterEnum.Stop; }

    internal override void SortChildren()
    {
        int index = 0;
        foreach (Control c in ChildList.OfType<Control>())
        {
            // The first child is always the one shown, since there is no current tab to switch to.
            // Godot shows the child at current_tab.
            bool current = index++ == 0;
            if (c.Visible != current) c.Visible = current;
            if (current) c.SetRect(new Vector2(0f, TabBarHeight), Size - new Vector2(0f, TabBarHeight));
        }
    }

    internal override Vector2 MinimumSize()
    {
        Vector2 min = Vector2.Zero;
        foreach (Control c in ChildList.OfType<Control>()) min = min.Max(c.CombinedMinimumSize());
        return min + new Vector2(0f, TabBarHeight);
    }
}

public class Panel : Control
{
    public Panel() { }
}

public class ColorRect : Control
{
    public ColorRect() { }

    public Color Color { get; set; } = new(1f, 1f, 1f, 1f);
}

public class ReferenceRect : Control
{
    public ReferenceRect() { }

    public Color BorderColor { get; set; } = new(1f, 0f, 0f, 1f);
    public float BorderWidth { get; set; } = 1f;
}

public class Separator : Control { }

public class HSeparator : Separator
{
    public HSeparator() { }

    internal override Vector2 MinimumSize() => new(0f, 4f);
}

public class Label : Control
{
    private string _text = "";

    public Label() { MouseFilter = MouseFilterEnum.Ignore; }

    public string Text
    {
        get => _text;
        set
        {
            if (_text == value) return;
            _text = value ?? "";
            QueueRedraw();
            MinimumSizeChanged();
        }
    }

    public HorizontalAlignment HorizontalAlignment { get; set; }
    public TextServer.AutowrapMode AutowrapMode { get; set; }

    internal override Vector2 MinimumSize()
    {
        Vector2 size = TextSize(_text);
        return AutowrapMode == TextServer.AutowrapMode.Off ? size : new Vector2(1f, size.Y);
    }
}

public class BaseButton : Control
{
    public delegate void ToggledEventHandler(bool toggledOn);

    private bool _pressed;
    private bool _pressAttempt;
    internal bool ToggleMode;

    public event Action? Pressed;
    public event ToggledEventHandler? Toggled;

    public BaseButton() { FocusMode = FocusModeEnum.All; }

    public bool Disabled { get; set; }

    // As in the engine, only a toggle button keeps a pressed state, and changing it raises Toggled.
    public bool ButtonPressed
    {
        get => _pressed;
        set
        {
            if (!ToggleMode || _pressed == value) return;
            _pressed = value;
            QueueRedraw();
            Toggled?.Invoke(value);
        }
    }

    // Host/test hook: a click on the button (a toggle button flips and raises Toggled first).
    public void EmitPressed()
    {
        if (ToggleMode)
        {
            _pressed = !_pressed;
            QueueRedraw();
            Toggled?.Invoke(_pressed);
        }
        Pressed?.Invoke();
    }

    // Host/test hook: set the toggle state and raise Toggled.
    public void EmitToggled(bool on)
    {
        _pressed = on;
        QueueRedraw();
        Toggled?.Invoke(on);
    }

    internal override void BuiltinGuiInput(InputEvent ev)
    {
        if (Disabled || ev is not InputEventMouseButton { ButtonIndex: MouseButton.Left } mb) return;
        if (mb.Pressed)
        {
            _pressAttempt = true;
        }
        else
        {
            bool inside = new Rect2(Vector2.Zero, Size).HasPoint(mb.Position);
            if (_pressAttempt && inside) EmitPressed();
            _pressAttempt = false;
        }
        AcceptEvent();
    }
}

public class Button : BaseButton
{
    private string _text = "";

    public Button() { }

    public string Text
    {
        get => _text;
        set
        {
            if (_text == value) return;
            _text = value ?? "";
            QueueRedraw();
            MinimumSizeChanged();
        }
    }

    public bool Flat { get; set; }
    public HorizontalAlignment Alignment { get; set; } = HorizontalAlignment.Center;

    internal override Vector2 MinimumSize() => TextSize(_text) + new Vector2(8f, 8f);
}

public class CheckBox : Button
{
    public CheckBox() { ToggleMode = true; }

    internal override Vector2 MinimumSize() => base.MinimumSize() + new Vector2(24f, 0f);
}

public class OptionButton : Button
{
    public delegate void ItemSelectedEventHandler(long index);

    private readonly List<(string Label, int Id)> _items = new();
    private int _selected = -1;

    public event ItemSelectedEventHandler? ItemSelected;

    public OptionButton() { }

    internal int ItemCount => _items.Count;

    public void AddItem(string label, int id = -1)
    {
        _items.Add((label, id < 0 ? _items.Count : id));
        if (_items.Count == 1) Select(0);
    }

    // Selecting from code does not raise ItemSelected, as in the engine.
    public void Select(int idx)
    {
        if (idx < -1 || idx >= _items.Count) { GD.PushError($"Index {idx} is out of bounds ({_items.Count})."); return; }
        _selected = idx;
        Text = idx < 0 ? "" : _items[idx].Label;
    }

    // Host/test hook: the user picks an item.
    public void EmitItemSelected(long index)
    {
        Select((int)index);
        if (_selected == index) ItemSelected?.Invoke(index);
    }

    internal override Vector2 MinimumSize() => base.MinimumSize() + new Vector2(20f, 0f);
}

public class Range : Control
{
    public delegate void ValueChangedEventHandler(double value);

    private double _min;
    private double _max = 100.0;
    private double _step = 1.0;
    private double _value;

    public event ValueChangedEventHandler? ValueChanged;

    public double MinValue
    {
        get => _min;
        set { _min = value; _max = Math.Max(_max, _min); Value = _value; }
    }

    public double MaxValue
    {
        get => _max;
        set { _max = value; _min = Math.Min(_min, _max); Value = _value; }
    }

    public double Step
    {
        get => _step;
        set { _step = value; Value = _value; }
    }

    public double Value
    {
        get => _value;
        set
        {
            double v = Validate(value);
            if (v == _value) return;
            _value = v;
            QueueRedraw();
            ValueChanged?.Invoke(v);
        }
    }

    // Host/test hook: the user slides to a value (stepped and clamped); ValueChanged is raised once.
    public void EmitValueChanged(double value)
    {
        _value = Validate(value);
        QueueRedraw();
        ValueChanged?.Invoke(_value);
    }

    private double Validate(double v)
    {
        if (_step > 0) v = Math.Round((v - _min) / _step) * _step + _min;
        return Math.Clamp(v, _min, _max);
    }
}

public class Slider : Range
{
    public Slider() { FocusMode = FocusModeEnum.All; }

    internal override Vector2 MinimumSize() => new(0f, 16f);
}

public class HSlider : Slider
{
    public HSlider() { }
}

public class LineEdit : Control
{
    public delegate void TextSubmittedEventHandler(string newText);

    private string _text = "";

    public event TextSubmittedEventHandler? TextSubmitted;

    public LineEdit() { FocusMode = FocusModeEnum.All; }

    public string Text
    {
        get => _text;
        set
        {
            _text = value ?? "";
            CaretColumn = Math.Min(CaretColumn, _text.Length);
            QueueRedraw();
        }
    }

    public string PlaceholderText { get; set; } = "";
    public int CaretColumn { get; set; }

    public void Clear() => Text = "";

    // Host/test hook: the user types TEXT and presses Enter.
    public void EmitTextSubmitted(string text)
    {
        Text = text;
        CaretColumn = text.Length;
        TextSubmitted?.Invoke(text);
    }

    internal override Vector2 MinimumSize() => new(4 * FontSize * 0.6f + 8f, FontSize + 8f);
}

public class RichTextLabel : Control
{
    public delegate void MetaClickedEventHandler(Variant meta);

    private readonly System.Text.StringBuilder _text = new();
    private readonly List<string> _tags = new();
    internal readonly List<Variant> Metas = new();

    public event MetaClickedEventHandler? MetaClicked;

    public RichTextLabel() { }

    public bool BbcodeEnabled { get; set; }
    public bool ScrollFollowing { get; set; }

    internal string ParsedText => _text.ToString();

    public void AddText(string text) { _text.Append(text); QueueRedraw(); }

    public void AppendText(string bbcode)
    {
        // With BBCode on, every bracketed run is removed, even one that is not a valid tag. Godot
        // applies known tags and keeps unknown ones as literal text.
        _text.Append(BbcodeEnabled ? System.Text.RegularExpressions.Regex.Replace(bbcode, @"\[[^\]]*\]", "") : bbcode);
        QueueRedraw();
    }

    /// <summary>
    /// Pushed tags are only recorded, so later text gets no bold or link. In Godot, text added
    /// before the matching Pop takes that style.
    /// </summary>
    public void PushBold() => _tags.Add("b");

    public void PushMeta(Variant data)
    {
        _tags.Add("meta");
        Metas.Add(data);
    }

    public void Pop()
    {
        if (_tags.Count > 0) _tags.RemoveAt(_tags.Count - 1);
    }

    // Host/test hook: the user clicks a meta link.
    public void EmitMetaClicked(Variant meta) => MetaClicked?.Invoke(meta);
}
