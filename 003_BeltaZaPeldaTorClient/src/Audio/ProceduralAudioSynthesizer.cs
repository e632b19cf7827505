using System;
using Godot;
using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Client.Audio;

/// <summary>
/// Dynamically synthesizes expressive space render sounds using native procedural wave equations,
/// eliminating the need for external audio licensing or downloading engine assets.
/// </summary>
public static class ProceduralAudioSynthesizer
{
    /// <summary>
    /// All streams are mono 16-bit at this rate, and every sample count below is a fraction of it.
    /// </summary>
    private const int MixRate = 22050;

    /// <summary>
    /// Synthesizes an expressive 90ms metallic cannon spark burst with a linear decay envelope.
    /// </summary>
    public static AudioStreamWav CreateCannonShot()
    {
        // 22050 × 0.09 = 1984.5, truncated to 1984 samples of two bytes each.
        int samples = (int)(MixRate * 0.09); // 90ms metallic ring
        byte[] data = new byte[samples * 2];
        float currentPhase = 0f;

        for (int i = 0; i < samples; i++)
        {
            float t = (float)i / samples;
            // Fast pitch drop from 650Hz down to 110Hz
            float freq = Mathf.Lerp(650f, 110f, t * t);
            // Phase is accumulated per sample so the sweep stays continuous; freq × t would jump
            // as freq changes.
            currentPhase += freq / MixRate;
            
            // Metallic square wave partial tone envelopes
            float tone = (Mathf.Sin(currentPhase * Mathf.Tau) > 0 ? 0.65f : -0.65f) * (1.0f - t);
            // Peak is 0.65 × 0.7 ≈ 0.46 of full scale, falling linearly to zero.
            short pcm = (short)(tone * short.MaxValue * 0.7f);
            
            // Samples are signed 16-bit little-endian, low byte first, as Format16Bits reads them.
            data[i * 2] = (byte)(pcm & 0xFF);
            data[i * 2 + 1] = (byte)((pcm >> 8) & 0xFF);
        }

        return new AudioStreamWav
        {
            Format = AudioStreamWav.FormatEnum.Format16Bits,
            MixRate = MixRate,
            Stereo = false,
            Data = data
        };
    }

    /// <summary>
    /// Synthesizes a rich trailing missile launch warbling whoosh tone.
    /// </summary>
    public static AudioStreamWav CreateMissileLaunch()
    {
        // 22050 × 0.32 = 7056 samples.
        int samples = (int)(MixRate * 0.32); // 320ms warbling whoosh
        byte[] data = new byte[samples * 2];
        // With a fixed seed, every call yields the same noise, so the sound is identical each
        // time.
        var rng = Xoroshiro128StarStar.Create(1337UL);
        float currentPhase = 0f;

        for (int i = 0; i < samples; i++)
        {
            float t = (float)i / samples;
            // Warbling frequency rises from 80Hz to 240Hz
            float freq = Mathf.Lerp(80f, 240f, t);
            currentPhase += freq / MixRate;
            
            float modulation = Mathf.Sin(currentPhase * Mathf.Tau) * 0.45f;
            float noise = (rng.NextSingle() * 2f - 1f) * 0.55f;
            
            // Sine fade envelope (rises to peak at midpoint, falls at end)
            float env = Mathf.Sin(t * Mathf.Pi);
            // 0.45 + 0.55 bounds the sum at 1 while NextSingle stays in [0,1), so the 0.65 scale
            // keeps it inside a short.
            short pcm = (short)((modulation + noise) * env * short.MaxValue * 0.65f);
            
            data[i * 2] = (byte)(pcm & 0xFF);
            data[i * 2 + 1] = (byte)((pcm >> 8) & 0xFF);
        }

        return new AudioStreamWav
        {
            Format = AudioStreamWav.FormatEnum.Format16Bits,
            MixRate = MixRate,
            Stereo = false,
            Data = data
        };
    }

    /// <summary>
    /// Synthesizes a sine tone burst, either decaying or looping.
    /// </summary>
    public static AudioStreamWav CreateToneBurst(float frequencyHz, float durationSec, bool loop = false, float amplitude = 0.125f)
    {
        // A zero duration gives an empty stream; a negative one makes the array size negative and
        // throws.
        int samples = (int)(MixRate * durationSec);
        byte[] data = new byte[samples * 2];
        for (int i = 0; i < samples; i++)
        {
            // Here t is seconds, not the 0–1 position used elsewhere, so frequencyHz is the real
            // pitch.
            float t = i / (float)MixRate;
            float sine = Mathf.Sin(t * frequencyHz * Mathf.Tau);
            float envelope = loop ? 1.0f : (1.0f - (float)i / samples); // percussive envelope
            short pcm = (short)(sine * envelope * short.MaxValue * amplitude);
            data[i * 2] = (byte)(pcm & 0xFF);
            data[i * 2 + 1] = (byte)((pcm >> 8) & 0xFF);
        }
        var wav = new AudioStreamWav
        {
            Format = AudioStreamWav.FormatEnum.Format16Bits,
            MixRate = MixRate,
            Stereo = false,
            Data = data
        };
        if (loop)
        {
            wav.LoopMode = AudioStreamWav.LoopModeEnum.Forward;
            // LoopEnd counts samples, so the loop spans the whole buffer from its start.
            wav.LoopEnd = samples;
        }
        return wav;
    }

    /// <summary>
    /// Synthesizes a short, crisp percussive impact hit.
    /// </summary>
    public static AudioStreamWav CreateImpactHit()
    {
        // 1764 / 22050 = 80 ms.
        int samples = 1764;
        byte[] data = new byte[samples * 2];
        var rng = Xoroshiro128StarStar.Create(42UL);

        for (int i = 0; i < samples; i++)
        {
            float t = (float)i / samples;
            float noise = rng.NextSingle() * 2f - 1f;
            float sine = Mathf.Sin(t * 1400f * Mathf.Tau) * 0.6f;
            // exp(-18) ≈ 1.5e-8 at the last sample, so the tail is silent.
            float env = MathF.Exp(-t * 18f);
            
            // Peak is (0.4 + 0.6) × 0.75 = 0.75 of full scale.
            short pcm = (short)((noise * 0.4f + sine) * env * short.MaxValue * 0.75f);
            data[i * 2] = (byte)(pcm & 0xFF);
            data[i * 2 + 1] = (byte)((pcm >> 8) & 0xFF);
        }

        return new AudioStreamWav
        {
            Format = AudioStreamWav.FormatEnum.Format16Bits,
            MixRate = MixRate,
            Stereo = false,
            Data = data
        };
    }

    /// <summary>
    /// Synthesizes a massive multi-part engine annihilation explosion burst.
    /// </summary>
    public static AudioStreamWav CreateExplosion()
    {
        // 12127 / 22050 ≈ 0.55 s; with t normalized, 55 cycles make the sine about 100 Hz.
        int samples = 12127;
        byte[] data = new byte[samples * 2];
        // This seed differs from the other sounds, so the noise differs from theirs yet repeats on
        // every call.
        var rng = Xoroshiro128StarStar.Create(999UL);

        for (int i = 0; i < samples; i++)
        {
            float t = (float)i / samples;
            float noise = rng.NextSingle() * 2f - 1f;
            float sine = Mathf.Sin(t * 55f * Mathf.Tau) * 0.8f;
            // Decays to exp(-6.5) ≈ 0.0015 by the end, a longer tail than the impact.
            float env = MathF.Exp(-t * 6.5f);
            
            short pcm = (short)((noise * 0.5f + sine) * env * short.MaxValue * 0.85f);
            data[i * 2] = (byte)(pcm & 0xFF);
            data[i * 2 + 1] = (byte)((pcm >> 8) & 0xFF);
        }

        return new AudioStreamWav
        {
            Format = AudioStreamWav.FormatEnum.Format16Bits,
            MixRate = MixRate,
            Stereo = false,
            Data = data
        };
    }
}
