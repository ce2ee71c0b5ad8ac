/*
 * Maintains a left-handed look-at view matrix and a perspective projection for a camera, and keeps
 * an RXFrustum in step with their product for culling. The camera is aimed either directly through
 * SetCamView or through accumulated yaw and pitch angles, which UpdatePosition turns into a target
 * point ten units from the camera. Every method that changes the view rebuilds the matrix and then
 * refreshes the frustum planes. The View and Projection setters skip that refresh. OldView and
 * OldProjection are plain stored matrices that the caller sets.
 */
using System;
using Microsoft.DirectX;

namespace RXEngine
{
    public class RXCamera
    {                
        private RXFrustum mFrustum;

        public RXFrustum Frustum { get { return mFrustum; } }

        private RXMatrix mProjection;

        private RXVector3 mCamPos;
        private RXVector3 mTarget;
        private RXVector3 mUpVec;

        /// <summary>
        /// Yaw starts at pi/2, so with zero pitch the direction UpdatePosition builds is
        /// cos(pi/2)=0 on X and sin(pi/2)=1 on Z, which points the camera along +Z.
        /// </summary>
        private float hRotation = (float)Math.PI / 2; // Yaw        
        private float vRotation = 0;  // Pitch

        private RXMatrix mRotation;

        private RXMatrix mView;

        public RXMatrix View
        {
            get { return mView; }
            set { mView = value; }
        }

        public RXMatrix Projection
        {
            get { return mProjection; }
            set { mProjection = value; }
        }

        public RXMatrix ViewProjection
        {
            get
            {
                // The view is multiplied before the projection, the same order used when the
                // frustum is updated.
                return mView * mProjection;
            }
        }

        private RXMatrix mOldView = RXMatrix.Identity;  
        private RXMatrix mOldProjection = RXMatrix.Identity;

        public RXMatrix OldView
        {
            get { return mOldView; }
            set { mOldView = value; }
        }

        public RXMatrix OldProjection
        {
            get { return mOldProjection; }
            set { mOldProjection = value; }
        }

        public RXMatrix OldViewProjection
        {
            get
            {
                return mOldView * mOldProjection;
            }
        }
        public RXMatrix ViewInverse
        {
            get
            {
                RXMatrix view = mView.Clone();
                view.Invert();
                return view;
            }
        }

        public RXVector3 ViewPos
        {
            get { return mCamPos; }
        }

        public RXVector3 Target
        {
            get { return mTarget; }
        }

        public RXCamera(RXVector3 CamPos, RXVector3 Target, float NearPlane, float FarPlane, float FieldOfViewY, float AspectRatio)
        {
            mFrustum = new RXFrustum(NearPlane, FarPlane);
            mCamPos = CamPos;
            mTarget = Target;
            mUpVec = new RXVector3(0, 1, 0);            
            // The initial view uses the supplied Target, but the yaw and pitch fields are not
            // derived from it. The first MoveForward or Rotate call recomputes the target from
            // those angles and can swing the view.
            mView = RXMatrix.LookAtLH(mCamPos, mTarget, mUpVec);

            mProjection = RXMatrix.PerspectiveFOVLH(FieldOfViewY, AspectRatio, NearPlane, FarPlane);

            // The frustum is built from the combined view-projection, so its planes reflect both
            // the camera pose and the near and far distances given here.
            mFrustum.Update(mView * mProjection);            

            mRotation = RXMatrix.Identity;

            RXCore.Log.WriteLine("Camera Setup");

        }

        public void MoveForward(float step)
        {
            RXVector3 vec = new RXVector3();
            // This is the same spherical direction as in UpdatePosition. Normalize removes the
            // factor 10, so the camera moves exactly step units along the look direction,
            // including its vertical part. For example, pitch 0 and yaw pi/2 give (0,0,10), then
            // (0,0,1), then (0,0,step).
            vec.X = (float)(10 * Math.Cos(vRotation) * Math.Cos(hRotation));
            vec.Y = (float)(10 * Math.Sin(vRotation));
            vec.Z = (float)(10 * Math.Cos(vRotation) * Math.Sin(hRotation));

            vec.Normalize();
            vec *= step;

            mCamPos += vec;

            UpdatePosition();
        }

        public void UpdatePosition()
        {
            // The target is placed 10 units from the camera along the yaw/pitch direction. That
            // length changes only Target, not the orientation LookAtLH produces.
            mTarget.X = (float)(10 * Math.Cos(vRotation) * Math.Cos(hRotation));
            mTarget.Y = (float)(10 * Math.Sin(vRotation));
            mTarget.Z = (float)(10 * Math.Cos(vRotation) * Math.Sin(hRotation));

            mTarget += mCamPos;

            mView = RXMatrix.LookAtLH(mCamPos, mTarget, mUpVec);
            mFrustum.Update(mView * mProjection);
        }

        public void SetCamView(RXVector3 Pos, RXVector3 Target, RXVector3 LookUp)
        {
            mCamPos = Pos;
            mTarget = Target;
            // The up vector set here is kept and used by later UpdatePosition calls.
            mUpVec = LookUp;

            mView = RXMatrix.LookAtLH(mCamPos, mTarget, mUpVec);
            mFrustum.Update(mView * mProjection);
        }

        public void Rotate(float h, float v)
        {
            hRotation += h;
            // Angles accumulate with no wrapping or clamping.
            vRotation += v;

            UpdatePosition();
        }
    }
}
