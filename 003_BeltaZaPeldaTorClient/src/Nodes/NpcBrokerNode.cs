/*
 * Places a configurable NPC in the scene. On ready it builds a child model root holding an
 * instantiated humanoid scene, plus a nameplate and a hidden torus halo. Callers can then turn the
 * model toward a point, toggle highlight styling and switch animation clips. The exported settings
 * feed both the nameplate and ToDefinition, which snapshots them with the node's current world
 * position. FaceTarget and SetAnimation do nothing until BuildModel has set their nodes.
 */
using BeltaZa.PeldaTor.Client.Hud;
using BeltaZa.PeldaTor.Core.Npc;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

public partial class NpcBrokerNode : Node3D
{
    [Export] public uint NpcId { get; set; } = 1;
    [Export] public string NpcName { get; set; } = "Vance";
    [Export] public string Title { get; set; } = "Senior Quartermaster";
    [Export] public int Level { get; set; } = 50;
    [Export] public NpcRole Role { get; set; } = NpcRole.GearMerchant;
    [Export] public float InteractionRadiusMeters { get; set; } = 4f;
    [Export] public string Greeting { get; set; } = "Welcome to the armory, pilot.";
    [Export] public string DialogueScriptId { get; set; } = "vance_merchant";
    [Export] public string AnimationClip { get; set; } = "Idle";

    private const string ModelPath = "res://Animations/UniversalHumanoid/Quaternius/UAL1_Standard.glb";
    private Node3D? _modelRoot;
    private AnimationPlayer? _animation;
    private Label3D? _nameplateLabel;
    private MeshInstance3D? _highlightHalo;
    private bool _isHighlighted = false;
    private string? _cachedPromptText;

    public bool IsHighlighted => _isHighlighted;
    /// <summary>
    /// The prompt is built on first read and then cached, e.g. "[E] Talk to Vance (GearMerchant)".
    /// Later changes to NpcName or Role do not reach it.
    /// </summary>
    public string InteractionPromptText => _cachedPromptText ??= $"[E] Talk to {NpcName} ({Role})";

    public override void _Ready()
    {
        BuildModel();
    }

    public NpcBrokerDefinition ToDefinition()
    {
        // Copies the global position component by component into a System.Numerics vector, so the
        // definition carries no Godot types.
        return new NpcBrokerDefinition(
            new TraderId(NpcId),
            NpcName,
            Title,
            Role,
            new System.Numerics.Vector3(GlobalPosition.X, GlobalPosition.Y, GlobalPosition.Z),
            InteractionRadiusMeters,
            Greeting,
            DialogueScriptId,
            InteractionPromptText);
    }

    public void FaceTarget(Vector3 targetPosition, float deltaSeconds)
    {
        if (_modelRoot == null) return;
        var direction = targetPosition - GlobalPosition;
        // Zeroing Y keeps the turn to yaw only. Targets within 0.1 m horizontally (squared length
        // under 0.01) are skipped.
        direction.Y = 0f;
        if (direction.LengthSquared() < 0.01f) return;
        // Atan2(X, Z) treats +Z as yaw 0, so a target straight along +X gives π/2.
        var targetYaw = Mathf.Atan2(direction.X, direction.Z);
        // The blend factor is delta times 6, capped at 1. At 60 fps that is about 0.1 of the
        // remaining angle per frame, taken the short way round.
        var smoothedYaw = Mathf.LerpAngle(_modelRoot.Rotation.Y, targetYaw, Mathf.Clamp(deltaSeconds * 6f, 0f, 1f));
        _modelRoot.Rotation = new Vector3(0f, smoothedYaw, 0f);
    }

    public void SetHighlighted(bool highlighted)
    {
        // Returning early on an unchanged state avoids restyling the label every frame.
        if (_isHighlighted == highlighted) return;
        _isHighlighted = highlighted;
        if (_highlightHalo != null)
        {
            _highlightHalo.Visible = highlighted;
        }

        if (_nameplateLabel != null)
        {
            var color = highlighted ? new Color(1f, 0.72f, 0.18f, 1f) : new Color(0.15f, 0.85f, 1f, 1f);
            TacticalNameplateStyle.ApplyStyle(_nameplateLabel, 14, color, 3);
        }
    }

    public void SetAnimation(string clipName)
    {
        if (_animation == null || string.IsNullOrWhiteSpace(clipName)) return;
        // A clip is played only if it exists and is not already current, so repeated calls do not
        // restart it. It blends in over 0.2 s.
        if (_animation.HasAnimation(clipName) && _animation.CurrentAnimation != clipName)
        {
            _animation.Play(clipName, 0.20, 1f);
        }
    }

    private void BuildModel()
    {
        _modelRoot = new Node3D { Name = "ModelRoot" };
        AddChild(_modelRoot);

        var packed = ResourceLoader.Load<PackedScene>(ModelPath, null, ResourceLoader.CacheMode.Reuse);
        // If loading fails, no AnimationPlayer is found, and neither the nameplate nor the halo is
        // created. SetHighlighted then only updates the flag.
        if (packed is null)
        {
            GD.PushError($"[NpcBrokerNode] Could not load model: {ModelPath}");
            return;
        }

        var instance = packed.Instantiate();
        _modelRoot.AddChild(instance);
        // This initial half turn is overwritten by the first FaceTarget call.
        _modelRoot.Rotation = new Vector3(0f, Mathf.Pi, 0f);

        // The search is recursive and passes owned = false, so players inside the instanced scene
        // are found. The first match is used.
        var players = instance.FindChildren("*", nameof(AnimationPlayer), true, false);
        _animation = players.Count > 0 ? players[0] as AnimationPlayer : null;
        if (_animation is not null && _animation.HasAnimation(AnimationClip))
        {
            _animation.Play(AnimationClip);
        }

        _nameplateLabel = new Label3D
        {
            Name = "NpcNameplate",
            Text = $"{NpcName} [Lv.{Level}]",
            Position = new Vector3(0f, 2.2f, 0f),
        };
        TacticalNameplateStyle.ApplyStyle(_nameplateLabel, 14, new Color(0.15f, 0.85f, 1f, 1f), 3);
        // The nameplate and halo are attached to this node, not to ModelRoot, so FaceTarget does
        // not rotate them.
        AddChild(_nameplateLabel);

        var haloMesh = new TorusMesh
        {
            InnerRadius = 0.85f,
            OuterRadius = 0.95f,
            Rings = 32,
            RingSegments = 16,
        };
        var haloMaterial = new StandardMaterial3D
        {
            ShadingMode = BaseMaterial3D.ShadingModeEnum.Unshaded,
            AlbedoColor = new Color(1f, 0.72f, 0.18f, 0.85f),
            Transparency = BaseMaterial3D.TransparencyEnum.Alpha,
            CullMode = BaseMaterial3D.CullModeEnum.Disabled,
        };
        _highlightHalo = new MeshInstance3D
        {
            Name = "HighlightHalo",
            Mesh = haloMesh,
            MaterialOverride = haloMaterial,
            Position = new Vector3(0f, 0.03f, 0f),
            Visible = false,
        };
        AddChild(_highlightHalo);
    }
}
