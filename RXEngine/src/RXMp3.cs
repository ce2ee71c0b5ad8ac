/*
 * Plays one MP3 at a time through Windows MCI command strings, always under the fixed alias RXMP3,
 * so every instance drives the same MCI device. Play, SetVolume, FadeIn and FadeOut take a single
 * Object, which fits the single-object action signature RXActionQueue invokes. A fade only records
 * its start and end times; Update must then be called repeatedly to move the volume. At most one
 * fade runs, since each fade refuses to start while the other is active.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace RXEngine
{
    public class RXMp3
    {
      [DllImport("winmm.dll", EntryPoint = "mciSendString")]
        private static extern Int32 mciSendString(String lpCommand, String lpReturn, Int32 nReturnLength, IntPtr callBack);
      [DllImport("kernel32", EntryPoint = "GetShortPathName")]
      private static extern Int32 GetShortPathName(String lpLongPath, System.Text.StringBuilder lpShortPath, Int32 Buffer);

      string mAlias;

      private float mStartTime;
      private float mEndTime;
      private float mActualTime;

      private bool mFadeIn;
      private bool mFadeOut;

      public RXMp3()
      {
          mAlias = "RXMP3";
      }

      public void Play(Object Param)
      {
          // The check compares exact types, so a null Param throws and anything other than a
          // String is ignored.
          if (Param.GetType() != typeof(String))
              return;
        String musicFile = (String)Param;

        if (mciSendString(String.Format("stop {0}", mAlias), String.Empty, 0, IntPtr.Zero) == 0)
          mciSendString(String.Format("close {0}", mAlias), String.Empty, 0, IntPtr.Zero);
        // The short 8.3 form of the path is used inside the space-separated MCI command. A zero
        // return means the conversion failed, and nothing is opened.
        System.Text.StringBuilder shortPath = new System.Text.StringBuilder(new string(' ', 256));
        if( GetShortPathName( musicFile, shortPath, shortPath.Length ) > 0)
        {
            Int32 errorOpen = mciSendString(String.Format("open {0} type MPEGVideo alias {1}", shortPath.ToString(), mAlias), String.Empty, 0, IntPtr.Zero);
            if (errorOpen == 0)
                mciSendString(String.Format("play {0} from 0", mAlias), String.Empty, 0, IntPtr.Zero);
        }
      }

      /// <summary>
      /// Maps 0..1 onto a logarithmic MCI volume. For example, 0.5 gives -ln(0.5)/2, about 0.35, so
      /// the result is 346. Values from about 0.865 up give 1000, the MCI's full volume.
      /// </summary>
      public void SetVolume(Object Param)
      {
          if (Param.GetType() != typeof(float))
              return;
          float vol = (float)Param;
          vol = 1 - vol;
          // An input of 1 would make the logarithm's argument zero. The floor of 0.01 gives
          // -ln(0.01)/2, about 2.3, which the cap below limits to 1000.
          if (vol < 0.01f)
              vol = 0.01f;
          vol = (float)-Math.Log(vol);

          vol = vol/2;

          Int32 volFinal = Math.Min((Int32)(vol*1000), 1000);
          mciSendString(String.Format("setaudio {0} output volume to {1}", mAlias, volFinal), String.Empty, 0, IntPtr.Zero);
      }

      public void FadeOut(Object Param)
      {
          if (mFadeIn)
              return;
          if (Param.GetType() != typeof(float))
              return;
          mFadeOut = true;
          float interval = (float)Param;
          mStartTime = (float)RXCore.Timer.CurrentSeconds;
          mEndTime = (float)RXCore.Timer.CurrentSeconds + interval;
      }

      public void FadeIn(Object Param)
      {
          if (mFadeOut)
              return;
          if (Param.GetType() != typeof(float))
              return;
          mFadeIn = true;
          float interval = (float)Param;
          mStartTime = (float)RXCore.Timer.CurrentSeconds;
          mEndTime = (float)RXCore.Timer.CurrentSeconds + interval;
      }

      public void Update()
      {
          if(mFadeIn)
          {
              if(RXCore.Timer.CurrentSeconds > mEndTime)
              {
                  // Float literals box as float, so they pass SetVolume's exact type check.
                  SetVolume(1.0f);
                  mFadeIn = false;
                  return;
              }
              else
              {
                  // Elapsed fraction of the fade, rising from 0 to 1.
                  float actVol = ((float)RXCore.Timer.CurrentSeconds - mStartTime)/(mEndTime - mStartTime);
                  SetVolume(actVol);
              }
          }

          if(mFadeOut)
          {
              if(RXCore.Timer.CurrentSeconds > mEndTime)
              {
                  SetVolume(0.0f);
                  mFadeOut = false;
                  return;
              }
              else
              {
                  // Remaining fraction of the fade: with start 10, end 14 and now 11 it is 0.75,
                  // which SetVolume turns into 693.
                  float actVol =  (mEndTime - (float)RXCore.Timer.CurrentSeconds ) / ((mEndTime - mStartTime));
                  SetVolume(actVol);
              }
          } 
      }

      public bool Stop()
      {
          bool closed = false;
        // Returns true only when both stop and close succeed; if stop fails, close is not
        // attempted.
        if (mciSendString(String.Format("stop {0}", mAlias), String.Empty, 0, IntPtr.Zero) == 0)
          closed = (mciSendString(String.Format("close {0}", mAlias), String.Empty, 0, IntPtr.Zero) == 0);
        return closed;
      }
    }
}
