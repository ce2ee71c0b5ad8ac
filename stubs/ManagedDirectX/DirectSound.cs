// Stands in for Managed DirectX's DirectSound (namespace Microsoft.DirectX.DirectSound). It plays
// nothing: a buffer checks that its file exists and keeps its volume and whether it is playing.
using System;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectSound
{
    public enum CooperativeLevel { Priority }

    public enum BufferPlayFlags { Default }

    public class Device
    {
        public Device()
        {
        }

        public void SetCooperativeLevel(Control owner, CooperativeLevel level)
        {
        }
    }

    public class BufferDescription
    {
        private bool mControlPan;
        private bool mControlVolume;
        private bool mControlFrequency;
        private bool mControlEffects;

        public bool ControlPan
        {
            get { return mControlPan; }
            set { mControlPan = value; }
        }

        public bool ControlVolume
        {
            get { return mControlVolume; }
            set { mControlVolume = value; }
        }

        public bool ControlFrequency
        {
            get { return mControlFrequency; }
            set { mControlFrequency = value; }
        }

        public bool ControlEffects
        {
            get { return mControlEffects; }
            set { mControlEffects = value; }
        }
    }

    public class SecondaryBuffer
    {
        private int mVolume;
        private bool mPlaying;

        public SecondaryBuffer(string fileName, BufferDescription description, Device parent)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("Sound file not found: " + fileName, fileName);
            }
        }

        /// <summary>
        /// Hundredths of a decibel: 0 is full volume, -10000 silence; other values are refused.
        /// </summary>
        public int Volume
        {
            get { return mVolume; }
            set
            {
                if (value < -10000 || value > 0)
                {
                    throw new ArgumentException("Volume must lie between -10000 and 0.");
                }
                mVolume = value;
            }
        }

        /// <summary>
        /// True from Play to Stop.
        /// </summary>
        public bool Playing
        {
            get { return mPlaying; }
        }

        public void Play(int priority, BufferPlayFlags flags)
        {
            mPlaying = true;
        }

        public void Stop()
        {
            mPlaying = false;
        }
    }
}
