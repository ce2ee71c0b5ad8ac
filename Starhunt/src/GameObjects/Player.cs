/*
 * Drives the camera. Update turns the current timer value into a fraction of the time window of a
 * CameraPath and of a CameraProperties, each capped at 1. It samples their splines for position,
 * target, up vector, field of view, focus, aperture and brightness, then pushes view and
 * projection to RXCore.Camera through SetCam. Both objects must be supplied through SetCamPath
 * before Update runs. A separate free-look set of helpers keeps a horizontal and a vertical angle
 * and places the target 10 units from the camera in that direction.
 */
using System;
using RXEngine;

namespace Starhunt.GameObjects
{
    public class Player
    {
        /// <summary>
        /// Angles in radians. The starting value π/2 with vRotation 0 points the free-look
        /// direction along +Z: cos(π/2) = 0 and sin(π/2) = 1 give (0, 0, 10).
        /// </summary>
        private float hRotation = (float)(Math.PI / 2);
        private float vRotation = 0;

        private RXVector3 mCamPos;
        private RXVector3 mTarget;
        private RXVector3 mUpVec;

        /// <summary>
        /// Field of view in degrees.
        /// </summary>
        private float mFOV = 45;
        /// <summary>
        /// Near and far clip distances passed to the projection in SetCam.
        /// </summary>
        private float mNear = 1;
        private float mFar = 500;
        /// <summary>
        /// Starting focus and aperture values; Update replaces both from the CameraProperties focus
        /// spline.
        /// </summary>
        private float mFocus = 30;
        private float mAperture = 200.0f;

        /// <summary>
        /// Set only by Update, so it reads 0 before the first Update.
        /// </summary>
        private float mBrightness;

        
        
        
        private CameraPath mCamPath;
        private CameraProperties mCamProp;

        public Player()
        {
            // The camera starts at (0, 5, −100), and UpdatePosition puts the target 10 units along
            // +Z at (0, 5, −90).
            mCamPos = new RXVector3(0, 5, -100);
            
            mUpVec = new RXVector3(0, 1, 0);

            UpdatePosition();

        }

        public void Render()
        {
            //Can be used for additional rendering if needed.
        }

        public void Update()
        {

            // Same capped fraction as in DemoEntity. If no CameraPath has been set, this line
            // throws NullReferenceException.
            float timeScale = ((float)RXCore.Timer.CurrentSeconds - mCamPath.StartTime) / (mCamPath.EndTime - mCamPath.StartTime);
            if (timeScale > 1)
            {
                timeScale = 1;
            }

            mCamPos = mCamPath.PosSpline.GetPointAt(timeScale);
            mTarget = mCamPath.TargetSpline.GetPointAt(timeScale);
            mUpVec = mCamPath.UpSpline.GetPointAt(timeScale);
            // FOVSpline is one-dimensional, so its point is a single float in degrees.
            mFOV = mCamPath.FOVSpline.GetPointAt(timeScale);

            // The second fraction uses the CameraProperties window, which is independent of the
            // camera path's window.
            timeScale = ((float)RXCore.Timer.CurrentSeconds - mCamProp.StartTime) / (mCamProp.EndTime - mCamProp.StartTime);
            if (timeScale > 1)
            {
                timeScale = 1;
            }

            // The two-component focus spline packs focus into X and aperture into Y.
            RXVector2 focus = mCamProp.FocusSpline.GetPointAt(timeScale);
            mFocus = focus.X;
            mAperture = focus.Y;
            mBrightness = mCamProp.BrightnessSpline.GetPointAt(timeScale);

            SetCam();
        }

        /// <summary>
        /// Dispatches on the exact runtime type. Any other object only logs a failure and leaves
        /// both fields unchanged, while null throws from GetType.
        /// </summary>
        public void SetCamPath(Object Param)
        {
            if (Param.GetType() == typeof(CameraPath))
            {
                mCamPath = (CameraPath)Param;
            }
            else if (Param.GetType() == typeof(CameraProperties))
            {
                mCamProp = (CameraProperties)Param;
            }
            else
            {
                RXCore.Log.WriteLine("CamPathSet Failed!");
                return;
            }
            
        }

        private void Input()
        {

            // Mouse deltas multiplied by the frame seconds and by 0.7 give the change in each
            // angle.
            Rotate(-RXCore.Input.XMovement * (float)RXCore.Timer.ElapsedSeconds * 0.7f, -RXCore.Input.YMovement * (float)RXCore.Timer.ElapsedSeconds * 0.7f);

            if (RXCore.Input.KeyPressed(Microsoft.DirectX.DirectInput.Key.A))
            {
                // Movement speed is 20 units per second: at 0.05 s per frame, a held key moves 1
                // unit.
                Strave((float)RXCore.Timer.ElapsedSeconds * 20);
            }
            if (RXCore.Input.KeyPressed(Microsoft.DirectX.DirectInput.Key.D))
            {
                Strave(-(float)RXCore.Timer.ElapsedSeconds * 20);
            }
            if (RXCore.Input.KeyPressed(Microsoft.DirectX.DirectInput.Key.W))
            {
                MoveForward((float)RXCore.Timer.ElapsedSeconds * 20);
            }
            if (RXCore.Input.KeyPressed(Microsoft.DirectX.DirectInput.Key.S))
            {
                MoveForward(-(float)RXCore.Timer.ElapsedSeconds * 20);
            }
            if (RXCore.Input.KeyPressed(Microsoft.DirectX.DirectInput.Key.C))
            {
                MoveUp((float)RXCore.Timer.ElapsedSeconds * 20);
            }
            if (RXCore.Input.KeyPressed(Microsoft.DirectX.DirectInput.Key.X))
            {
                MoveUp(-(float)RXCore.Timer.ElapsedSeconds * 20);
            }
            if (RXCore.Input.KeyPressed(Microsoft.DirectX.DirectInput.Key.K))
            {
                // The field of view changes by 4 degrees per second with no upper or lower limit.
                // Aperture and focus below change the same way.
                mFOV += (float)RXCore.Timer.ElapsedSeconds * 4;
            }
            if (RXCore.Input.KeyPressed(Microsoft.DirectX.DirectInput.Key.L))
            {
                mFOV -= (float)RXCore.Timer.ElapsedSeconds * 4;
            }
            if (RXCore.Input.KeyPressed(Microsoft.DirectX.DirectInput.Key.NumPadPlus))
            {
                mAperture += (float)RXCore.Timer.ElapsedSeconds * 4;
            }
            if (RXCore.Input.KeyPressed(Microsoft.DirectX.DirectInput.Key.NumPadMinus))
            {
                mAperture -= (float)RXCore.Timer.ElapsedSeconds * 4;
            }
            if (RXCore.Input.KeyPressed(Microsoft.DirectX.DirectInput.Key.NumPad0))
            {
                mFocus += (float)RXCore.Timer.ElapsedSeconds * 4;
            }
            if (RXCore.Input.KeyPressed(Microsoft.DirectX.DirectInput.Key.Decimal))
            {
                mFocus -= (float)RXCore.Timer.ElapsedSeconds * 4;
            }
        }

        


        #region CamFunctions

        #region Calc
        /// <summary>
        /// Example: an 800×600 back buffer gives an aspect ratio of about 1.333. The projection is
        /// a left-handed perspective with near 1 and far 500.
        /// </summary>
        public void SetCam()
        {
            RXCore.Camera.SetCamView(mCamPos, mTarget, mUpVec);

            // Degrees to radians: 45° gives about 0.785.
            float FOVRad = RXMath.GradToRad(mFOV);
            float aspectRatio = (float)RXCore.RXDevice.PresentationParameters.BackBufferWidth / (float)RXCore.RXDevice.PresentationParameters.BackBufferHeight;
            RXCore.Camera.Projection = RXMatrix.PerspectiveFOVLH(FOVRad, aspectRatio, mNear, mFar);
        }

        private void MoveForward(float step)
        {
            RXVector3 Vec;
            Vec = new RXVector3();
            // Forward direction from the two angles. The length of 10 is removed by Normalize, so
            // step alone sets the distance moved.
            Vec.X = (float)(10 * Math.Cos(vRotation) * Math.Cos(hRotation));
            Vec.Y = (float)(10 * Math.Sin(vRotation));
            Vec.Z = (float)(10 * Math.Cos(vRotation) * Math.Sin(hRotation));
            Vec.Normalize();
            Vec *= step;
            mCamPos += Vec;
            UpdatePosition();
        }

        private void Strave(float step)
        {
            RXVector3 Vec;
            Vec = new RXVector3();
            // Rotates the forward heading's XZ part (cos h, sin h) by 90° to (−sin h, cos h),
            // giving a sideways direction that ignores the vertical angle.
            Vec.X = (float)(10 * -Math.Sin(hRotation));
            Vec.Y = 0;
            Vec.Z = (float)(10 * Math.Cos(hRotation));
            Vec.Normalize();
            Vec *= step;
            mCamPos += Vec;
            UpdatePosition();
        }

        private void MoveUp(float step)
        {
            RXVector3 Vec;
            Vec = new RXVector3();
            Vec.X = 0;
            // Moves along world Y, whatever the vertical angle.
            Vec.Y = 1;
            Vec.Z = 0;
            Vec.Normalize();
            Vec *= step;
            mCamPos += Vec;
            UpdatePosition();
        }

        private void Rotate(float h, float v)
        {
            hRotation += h;
            vRotation += v;
            UpdatePosition();
        }

        /// <summary>
        /// Keeps the target 10 units ahead of mCamPos along the current angles. Update writes
        /// mCamPos and mTarget from the splines without calling this, so the free-look angles do
        /// not affect path-driven frames.
        /// </summary>
        private void UpdatePosition()
        {
            mTarget.X = (float)(10 * Math.Cos(vRotation) * Math.Cos(hRotation));
            mTarget.Y = (float)(10 * Math.Sin(vRotation));
            mTarget.Z = (float)(10 * Math.Cos(vRotation) * Math.Sin(hRotation));
            mTarget += mCamPos;
        }


        #endregion
        #endregion
        #region Init
        public void Init()
        {
        }
        #endregion

        public RXVector3 Position
        {
            get { return mCamPos; }
        }

        /// <summary>
        /// Returns the target point, not a direction. Starfield subtracts Position from it to get
        /// the view direction.
        /// </summary>
        public RXVector3 LookAt
        {
            get { return mTarget; }
        }

        public RXVector3 UpVector
        {
            get { return mUpVec; }
        }

        public float FOV
        {
            get { return mFOV; }
        }

        public float Focus
        {
            get { return mFocus; }
        }

        public float Aperture
        {
            get { return mAperture; }
        }

        public float Brightness
        {
            get { return mBrightness; }
        }

    }
}
