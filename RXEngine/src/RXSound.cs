/*
 * Wraps one DirectSound secondary buffer, loaded from a file onto RXCore.SoundDevice with pan,
 * volume, frequency and effects control enabled. Play plays once with default flags, and neither
 * Play nor Stop reads its Param argument. Volume maps a float onto DirectSound's attenuation in
 * hundredths of a decibel, where 0 is full level and -10000 is silent.
 */
using System;
using Microsoft.DirectX.DirectSound;

namespace RXEngine
{
    public class RXSound
    {
        private SecondaryBuffer mBuffer;

        public RXSound(string file)
        {
            // Create the effect
            BufferDescription bufferDescription = new BufferDescription();
            bufferDescription.ControlPan = true;
            bufferDescription.ControlVolume = true;
            bufferDescription.ControlFrequency = true;
            bufferDescription.ControlEffects = true;
            mBuffer = new SecondaryBuffer(file, bufferDescription, RXCore.SoundDevice);
            // 0 is the unattenuated level, so a new sound plays at full volume and the Volume
            // getter returns 0.
            mBuffer.Volume = 0;
        }

        public void Play(System.Object Param)
        {
            mBuffer.Play(0, BufferPlayFlags.Default);
        }

        public void Stop(System.Object Param)
        {
            mBuffer.Stop();
        }

        public float Volume
        {
            get
            {
                return mBuffer.Volume / 10000.0f;
            }
            set
            {
                // The cast truncates, so the usable range here is -1 to 0. Example: -0.25 stores
                // -2500, which is -25 dB.
                mBuffer.Volume = (int) (value * 10000.0f);
            }
        }
    }
}
