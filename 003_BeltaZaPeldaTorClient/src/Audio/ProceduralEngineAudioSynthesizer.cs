using System;
using Godot;

namespace BeltaZa.PeldaTor.Client.Audio;

public static class ProceduralEngineAudioSynthesizer
{
    private const int MixRate = 22050;

    /// <summary>
    /// Creates a looped engine hum from a sine fundamental, its 2nd and 3rd harmonics
    /// and a sub-octave, spanning a whole number of base periods.
    /// </summary>
    public static AudioStreamWav CreateEngineHumLoop(float baseFrequencyHz = 100.0f, float durationSec = 0.1f)
    {
        // Whole number of base frequency cycles (10 with the defaults)
        int numBaseCycles = Math.Max(1, (int)MathF.Round(durationSec * baseFrequencyHz));
        // Length covers a whole number of base periods so the loop joins without a click. With the
        // defaults, 10 cycles * 220.5 samples = 2205 samples.
        int numSamples = (int)MathF.Round(numBaseCycles * ((float)MixRate / baseFrequencyHz));

        byte[] data = new byte[numSamples * 2];

        for (int i = 0; i < numSamples; i++)
        {
            float time = (float)i / MixRate * baseFrequencyHz; // normalized time index
            
            // 1. Fundamental base (sine)
            float fundamental = Mathf.Sin(time * 2.0f * Mathf.Pi) * 0.48f;

            // 2. 2nd harmonic
            float secondHarmonic = Mathf.Sin(time * 2.0f * 2.0f * Mathf.Pi) * 0.28f;

            // 3. 3rd harmonic
            float thirdHarmonic = Mathf.Sin(time * 3.0f * 2.0f * Mathf.Pi) * 0.14f;

            // 4. Sub-octave (half frequency), only with an even cycle count
            float subOctaveGrowl = (numBaseCycles % 2 == 0) 
                ? Mathf.Sin(time * 0.5f * 2.0f * Mathf.Pi) * 0.1f 
                : 0.0f;

            float sample = fundamental + secondHarmonic + thirdHarmonic + subOctaveGrowl;
            short sVal = (short)(sample * 0.35f * 32767.0f);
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

    /// <summary>
    /// Creates a 300ms sweeping vacuum burst + roar swelling discharge.
    /// </summary>
    public static AudioStreamWav CreateAfterburnerDischarge()
    {
        const float durationSec = 0.3f;
        int numSamples = (int)(MixRate * durationSec);
        byte[] data = new byte[numSamples * 2];
        var rng = Framework.Math.Xoroshiro128StarStar.Create(777);

        float phase = 0.0f;
        for (int i = 0; i < numSamples; i++)
        {
            float normT = (float)i / numSamples;
            
            // Frequency sweeps down from 170 Hz to 45 Hz
            float curFreq = Mathf.Lerp(170.0f, 45.0f, normT);
            phase += curFreq / MixRate;

            // Two layered voices: sine body + noise hiss
            float sineL = Mathf.Sin(phase * 2.0f * Mathf.Pi) * 0.5f;
            float rawNoise = (rng.NextSingle() * 2.0f - 1.0f) * 0.5f;
            
            // Afterburner amplitude envelope: Swells up then decays
            float envelope = MathF.Sin(Math.Clamp(normT * 3.14159f, 0.0f, 3.14159f)) * MathF.Exp(-normT * 4.5f);
            
            float combined = (sineL + rawNoise) * envelope;
            short sVal = (short)(combined * 0.85f * 32767.0f);
            
            data[i * 2] = (byte)(sVal & 0xFF);
            data[i * 2 + 1] = (byte)((sVal >> 8) & 0xFF);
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
    /// Creates a steady looped afterburner roar: a 70 Hz sine body plus noise hiss.
    /// </summary>
    public static AudioStreamWav CreateAfterburnerRoarLoop(float durationSec = 0.2f)
    {
        // 70 Hz * 0.2s = 14 cycles -> at 22050 Hz, 22050 / 70 = 315 samples per cycle
        int numSamples = (int)MathF.Round(Math.Max(1, (int)MathF.Round(durationSec * 70.0f)) * (MixRate / 70.0f));
        byte[] data = new byte[numSamples * 2];
        var rng = Framework.Math.Xoroshiro128StarStar.Create(404);

        for (int i = 0; i < numSamples; i++)
        {
            float time = (float)i / MixRate;
            float sineBody = Mathf.Sin(time * 70.0f * 2.0f * Mathf.Pi) * 0.45f;
            float hiss = (rng.NextSingle() * 2.0f - 1.0f) * 0.55f;
            
            float combined = sineBody + hiss;
            // The body plus the hiss is at most 1.0, scaled to 0.4 of full scale.
            short sVal = (short)(combined * 0.4f * 32767.0f);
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
}
