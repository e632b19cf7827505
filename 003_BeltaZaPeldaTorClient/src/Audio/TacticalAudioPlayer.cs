/*
 * Plays combat and radar sounds from streams synthesized in memory, with no audio files. _Ready
 * builds one child AudioStreamPlayer per sound, and the handlers added by BindEventBus call Play
 * on those players. Events that arrive before _Ready find null players and play nothing.
 * UpdateLockState stores the radar lock state. _Process reads that state each frame to repeat a
 * short beep while locking, and the Locked state starts the solid lock tone.
 */
using System;
using Godot;
using BeltaZa.PeldaTor.Core.Events;
using BeltaZa.PeldaTor.Core.Radar;

namespace BeltaZa.PeldaTor.Client.Audio;

/// <summary>
/// Zero-file tactical sound system. Uses procedural synthesized real-time audio buffers.
/// </summary>
public partial class TacticalAudioPlayer : Node
{
    private AudioStreamPlayer? _cannonPlayer;
    private AudioStreamPlayer? _missilePlayer;
    private AudioStreamPlayer? _lockBeepPlayer;
    private AudioStreamPlayer? _solidLockPlayer;
    private AudioStreamPlayer? _hitPlayer;
    private AudioStreamPlayer? _explosionPlayer;
    private AudioStreamPlayer? _overheatPlayer;

    private float _lockBeepTimer = 0.0f;
    private RadarLockState _currentLockState = RadarLockState.Scanning;

    public override void _Ready()
    {
        // The polyphony argument caps how many copies of a sound can overlap: rapid cannon fire
        // gets 8, while the solid lock tone gets 1.
        _cannonPlayer = CreatePlayer("CannonPlayer", ProceduralAudioSynthesizer.CreateCannonShot(), 8);
        _missilePlayer = CreatePlayer("MissilePlayer", ProceduralAudioSynthesizer.CreateMissileLaunch(), 4, -4.0f);
        _lockBeepPlayer = CreatePlayer("LockBeepPlayer", ProceduralAudioSynthesizer.CreateToneBurst(880.0f, 0.060f, false, 0.1f), 2, -16.0f);
        _solidLockPlayer = CreatePlayer("SolidLockPlayer", ProceduralAudioSynthesizer.CreateToneBurst(880.0f, 0.25f, true, 0.08f), 1, -18.0f);
        _hitPlayer = CreatePlayer("HitPlayer", ProceduralAudioSynthesizer.CreateImpactHit(), 6);
        _explosionPlayer = CreatePlayer("ExplosionPlayer", ProceduralAudioSynthesizer.CreateExplosion(), 4, -4.0f);
        _overheatPlayer = CreatePlayer("OverheatPlayer", ProceduralAudioSynthesizer.CreateToneBurst(220.0f, 0.12f, false, 0.25f), 2, -8.0f);
    }

    public override void _Process(double delta)
    {
        // High frequency rapid lock search beep
        if (_currentLockState == RadarLockState.Locking)
        {
            // The timer counts down real frame time. At 60 fps it reaches zero after about 14
            // frames, so the beep repeats roughly every 0.22 seconds.
            _lockBeepTimer -= (float)delta;
            if (_lockBeepTimer <= 0.0f)
            {
                _lockBeepPlayer?.Play();
                _lockBeepTimer = 0.220f;
            }
        }
        else
        {
            // Resetting to zero makes the next Locking phase beep on its first frame instead of
            // waiting out a leftover interval.
            _lockBeepTimer = 0.0f;
        }
    }

    /// <summary>
    /// Subscribes to simulation events to trigger audio.
    /// </summary>
    public void BindEventBus(SimulationEventBus eventBus)
    {
        // Handlers are never removed, so binding the same bus twice plays each sound twice per
        // event.
        ArgumentNullException.ThrowIfNull(eventBus);

        eventBus.OnWeaponFired += evt =>
        {
            if (evt.IsSecondary)
            {
                _missilePlayer?.Play();
            }
            else
            {
                _cannonPlayer?.Play();
            }
        };

        eventBus.OnDamageDealt += _ => _hitPlayer?.Play();
        eventBus.OnEntityDestroyed += _ => _explosionPlayer?.Play();
        eventBus.OnOverheatChanged += evt =>
        {
            if (evt.IsOverheated)
            {
                _overheatPlayer?.Play();
            }
        };
    }

    /// <summary>
    /// Updates current radar lock state to drive steady tone playback.
    /// </summary>
    public void UpdateLockState(RadarLockState state)
    {
        // The early return stops repeated per-frame calls with an unchanged state from restarting
        // or stopping the lock tone.
        if (_currentLockState == state)
        {
            return;
        }

        _currentLockState = state;
        if (state == RadarLockState.Locked)
        {
            if (_solidLockPlayer != null && !_solidLockPlayer.Playing)
            {
                _solidLockPlayer.Play();
            }
        }
        else
        {
            _solidLockPlayer?.Stop();
        }
    }

    /// <summary>
    /// Each player is added as a child, so it is freed together with this node.
    /// </summary>
    private AudioStreamPlayer CreatePlayer(string name, AudioStream stream, int maxPolyphony, float volumeDb = -6.0f)
    {
        var player = new AudioStreamPlayer
        {
            Name = name,
            Stream = stream,
            MaxPolyphony = maxPolyphony,
            VolumeDb = volumeDb
        };
        AddChild(player);
        return player;
    }
}
