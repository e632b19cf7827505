/*
 * A Label3D that drifts a combat number upward from a slightly randomized spot, fades it out in a
 * straight line, and frees itself after 0.85 seconds.
 */
using Godot;

namespace BeltaZa.PeldaTor.Client.Combat;

public partial class FloatingCombatTextNode : Label3D
{
    private float _elapsedTime = 0f;
    private const float LifetimeSeconds = 0.85f;
    private const float RiseVelocityMetersPerSec = 4.5f;

    public void Initialize(Vector3 spawnWorldPos, string text, Color color, float scale = 1.0f)
    {
        // Random jitter of ±0.5 sideways and 0.2–0.8 upward keeps labels from several quick hits
        // from stacking on top of each other.
        GlobalPosition = spawnWorldPos + new Vector3((float)GD.RandRange(-0.5, 0.5), (float)GD.RandRange(0.2, 0.8), (float)GD.RandRange(-0.5, 0.5));
        Text = text;
        Modulate = color;
        // Scales the base size of 28 and truncates it, so a crit at 1.35 gets a font size of 37.
        FontSize = (int)(28f * scale);
        OutlineSize = 8;
        OutlineModulate = new Color(0.02f, 0.05f, 0.1f, 0.9f);
        Billboard = BaseMaterial3D.BillboardModeEnum.Enabled;
        NoDepthTest = true;
    }

    public override void _Process(double delta)
    {
        float dt = (float)delta;
        _elapsedTime += dt;

        GlobalPosition += new Vector3(0f, RiseVelocityMetersPerSec * dt, 0f);

        // The fade is linear, so at 0.425 s alpha is 0.5 and it reaches 0 when the lifetime ends.
        float alpha = Mathf.Clamp(1.0f - (_elapsedTime / LifetimeSeconds), 0f, 1f);
        // Keeps the RGB set in Initialize and replaces only the alpha.
        Modulate = new Color(Modulate.R, Modulate.G, Modulate.B, alpha);

        if (_elapsedTime >= LifetimeSeconds)
        {
            QueueFree();
        }
    }
}
