using System;
using System.Runtime.InteropServices;

namespace RXEngine {

        ///summary>
        ///performance counter class
        ///summary>
        public class RXTimer {
                
        /// winapi calls
                [DllImport("kernel32")]
                private static extern bool QueryPerformanceFrequency(ref long Frequency);
                
                [DllImport("kernel32")]
                private static extern bool QueryPerformanceCounter(ref long Count);
                
                ///summary>
                ///contains the current count
                ///summary>
                private long mCurrentTime = 0;
                ///summary>
                ///contains the last count
                ///summary>
                private long mLastTime = 0;
                ///summary>
                ///contains the ticks per second
                ///summary>
                private long mTicksPerSecond = 0;
                ///summary>
                ///indicates the initialization status of the class
                ///summary>
                private bool mInitialized = false;
                
                private double mElapsedSeconds = 0;
                private double mCurrentSeconds = 0;
                
                ///summary>
                ///gets the measured timer frequency (ticks per second) 
                ///summary>
                public long TicksPerSecond
                {
                        get {
                                return mTicksPerSecond;
                        }
                }
                
                ///summary>
                ///gets the elapsed seconds since the last Update()-call 
                ///summary>
                public double ElapsedSeconds
                {
                        get {
                                return mElapsedSeconds;
                        }
                }
                
                ///summary>
                ///gets the current time in seconds
                ///description> the sum of all elapsed seconds measured by Update() since the last Reset()
                ///summary>
                public double CurrentSeconds
                {
                        get {
                                return mCurrentSeconds;
                        }
                }
                
                /// <summary>
                /// Reads the counter frequency once. Construction throws if the high-resolution
                /// counter is unavailable.
                /// </summary>
                public RXTimer() {
                        if(!QueryPerformanceFrequency(ref mTicksPerSecond))
                                throw new Exception("Performance Counter not supported on this system!");
                        mInitialized = true;
                }
                
                ///summary>
                ///starts/continues a QueryPerformance timer
                ///summary>
                public void Start() {
                        if(!mInitialized)
                                throw new Exception("Timer not initialized!");
                        QueryPerformanceCounter(ref mLastTime);
                }

                ///summary>
                ///updates the timer
                ///description>calculates the time since the last Start() or Update() call and adds it to the current time
                ///summary>
                public void Update() {
                        if(!mInitialized)
                                throw new Exception("Timer not initialized!");
                        QueryPerformanceCounter(ref mCurrentTime);
                        // Example: 3,579,545 ticks at a frequency of 3,579,545 per second gives
                        // 1.0 seconds.
                        mElapsedSeconds = (mCurrentTime - mLastTime)/(double)mTicksPerSecond;
                        mCurrentSeconds += mElapsedSeconds;
                        mLastTime = mCurrentTime;
                }

                
                ///summary>
                ///resets a running timer to 0 seconds
                ///summary>
                public void Reset() {
                        mCurrentSeconds = 0;
                }
        }        
}
