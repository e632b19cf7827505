/*
 * Synthesizes drum hits and a pad loop in code as 16-bit mono audio at 22050 Hz. Each generator
 * fills a byte array with little-endian samples and wraps it in an `AudioStreamWav`. Drums are
 * one-shot streams and the pad loops. The noise voices use fixed seeds, so every call produces
 * identical data.
 */
using System;
using Godot;

namespace BeltaZa.PeldaTor.Client.Audio;

public static class ProceduralDnbSampleBank
{
    /// <summary>
    /// Drum lengths scale with this rate; the pad's fixed sample count does not, so its length in
    /// seconds depends on it.
    /// </summary>
    private const int MixRate = 22050;

    public static AudioStreamWav[] CreateAmenSlices()
    {
        // Array order defines the slice indices that pattern events select.
        return new AudioStreamWav[]
        {
            CreateKickDrum(140.0f, 42.0f, 0.14f),   // Slice 0: Kick 1
            CreateSnareDrum(190.0f, 0.16f, 0.8f),   // Slice 1: Snare 1 (Crisp snap)
            CreateGhostSnare(210.0f, 0.08f),        // Slice 2: Ghost Snare
            CreateKickDrum(120.0f, 38.0f, 0.11f),   // Slice 3: Kick 2
            CreateCrashCymbal(0.35f),               // Slice 4: Crash cymbal
            CreateSnareDrum(240.0f, 0.12f, 0.9f),   // Slice 5: Snare 2 (Tighter cut)
            CreateHiHat(0.04f),                     // Slice 6: Ride/Hi-hat closed
            CreateHiHat(0.12f)                      // Slice 7: Open Hi-hat / Cymbal swell
        };
    }

    public static AudioStreamWav CreateAmbientPadLoop()
    {
        int numSamples = 30406;
        // Two bytes per 16-bit sample.
        byte[] data = new byte[numSamples * 2];

        // D minor 7 chord (146.83, 174.61, 220.0, 261.63)
        float[] frequencies = { 146.83f, 174.61f, 220.0f, 261.63f };

        for (int i = 0; i < numSamples; i++)
        {
            float time = (float)i / MixRate;
            float sample = 0.0f;

            for (int f = 0; f < frequencies.Length; f++)
            {
                float phase = time * frequencies[f] * 2.0f * Mathf.Pi;
                // Four voices at 0.18 sum to at most 0.72; halving below keeps the peak under 0.36
                // of full scale.
                sample += Mathf.Sin(phase) * 0.18f;
            }

            short sVal = (short)(sample * 32767.0f * 0.5f);
            // Low byte first, little-endian as the 16-bit format expects.
            data[i * 2] = (byte)(sVal & 0xFF);
            data[i * 2 + 1] = (byte)((sVal >> 8) & 0xFF);
        }

        return new AudioStreamWav
        {
            Format = AudioStreamWav.FormatEnum.Format16Bits,
            MixRate = MixRate,
            Stereo = false,
            Data = data,
            LoopMode = AudioStreamWav.LoopModeEnum.Forward,
            LoopEnd = numSamples
        };
    }

    private static AudioStreamWav CreateKickDrum(float startFreq, float endFreq, float duration)
    {
        // With a 0.14 s duration this is about 3087 samples.
        int numSamples = (int)(MixRate * duration);
        byte[] data = new byte[numSamples * 2];
        float phaseSec = 0.0f;

        for (int i = 0; i < numSamples; i++)
        {
            float normT = (float)i / numSamples;
            // Squaring the time holds pitch near the start, then drops it fast; accumulating phase
            // keeps the wave continuous while the frequency changes.
            float curFreq = Mathf.Lerp(startFreq, endFreq, normT * normT);
            phaseSec += curFreq / MixRate;

            // Envelope amp decay
            float amp = 1.0f - (normT * normT);
            float sample = Mathf.Sin(phaseSec * 2.0f * Mathf.Pi) * amp;

            short sVal = (short)(sample * 0.85f * 32767.0f);
            data[i * 2] = (byte)(sVal & 0xFF);
            data[i * 2 + 1] = (byte)((sVal >> 8) & 0xFF);
        }

        return CreateWav(data);
    }

    private static AudioStreamWav CreateSnareDrum(float bodyFreq, float duration, float snap)
    {
        int numSamples = (int)(MixRate * duration);
        byte[] data = new byte[numSamples * 2];
        // Snare and ghost snare share seed 42, so they get the same noise sequence.
        var rng = Framework.Math.Xoroshiro128StarStar.Create(42);
        float phase = 0.0f;

        for (int i = 0; i < numSamples; i++)
        {
            float normT = (float)i / numSamples;
            phase += bodyFreq / MixRate;

            float body = Mathf.Sin(phase * 2.0f * Mathf.Pi) * (1.0f - normT);
            float noiseVal = (rng.NextSingle() * 2.0f - 1.0f);
            // Noise fades much faster than the body: at a quarter of the hit, e^-3 is about 0.05.
            float noiseDecay = MathF.Exp(-normT * 12.0f);
            float noise = noiseVal * noiseDecay;

            // `snap` sets the noise share; 0.8 gives 80% noise and 20% tone.
            float mix = body * (1.0f - snap) + noise * snap;
            // A second linear fade, then clamping, keeps the value inside the short range.
            float sample = Math.Clamp(mix * (1.0f - normT), -1.0f, 1.0f);

            short sVal = (short)(sample * 0.75f * 32767.0f);
            data[i * 2] = (byte)(sVal & 0xFF);
            data[i * 2 + 1] = (byte)((sVal >> 8) & 0xFF);
        }

        return CreateWav(data);
    }

    private static AudioStreamWav CreateGhostSnare(float bodyFreq, float duration)
    {
        // The lower snap of 0.4 makes it mostly tonal.
        return CreateSnareDrum(bodyFreq, duration, 0.4f);
    }

    private static AudioStreamWav CreateHiHat(float duration)
    {
        int numSamples = (int)(MixRate * duration);
        byte[] data = new byte[numSamples * 2];
        var rng = Framework.Math.Xoroshiro128StarStar.Create(999);

        for (int i = 0; i < numSamples; i++)
        {
            float normT = (float)i / numSamples;
            float noise = (rng.NextSingle() * 2.0f - 1.0f);
            // At a tenth of the hit, e^-2.8 is about 0.06, so hats are short ticks.
            float amp = MathF.Exp(-normT * 28.0f);

            float sample = noise * amp;
            short sVal = (short)(sample * 0.4f * 32767.0f);
            data[i * 2] = (byte)(sVal & 0xFF);
            data[i * 2 + 1] = (byte)((sVal >> 8) & 0xFF);
        }

        return CreateWav(data);
    }

    private static AudioStreamWav CreateCrashCymbal(float duration)
    {
        // The same decaying noise over 0.35 s, so the crash rings longer than a hat.
        return CreateHiHat(duration);
    }

    /// <summary>
    /// No loop mode is set, so these streams play once.
    /// </summary>
    private static AudioStreamWav CreateWav(byte[] data)
    {
        return new AudioStreamWav
        {
            Format = AudioStreamWav.FormatEnum.Format16Bits,
            MixRate = MixRate,
            Stereo = false,
            Data = data
        };
    }
}
