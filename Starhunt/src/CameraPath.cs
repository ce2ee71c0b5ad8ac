/*
 * Fixed bundle of a time window and four splines (camera position, look-at target, up vector and
 * field of view) that Player.Update samples on each call. Player turns the current timer value
 * into a fraction of the window, capped at 1.
 */
using RXEngine;

namespace Starhunt
{
    class CameraPath
    {
        /// <summary>
        /// Times are on the RXCore.Timer.CurrentSeconds scale. StartTime and EndTime must differ,
        /// because Player divides by their difference.
        /// </summary>
        private float mStartTime;
        private float mEndTime;
        private RXSpline3 mPosSpline;
        private RXSpline3 mTargetSpline;
        private RXSpline3 mUpSpline;
        /// <summary>
        /// Player reads this spline as a field of view in degrees and converts it to radians in
        /// SetCam.
        /// </summary>
        private RXSpline1 mFOVSpline;

        public CameraPath(float StartTime, float EndTime, RXSpline3 PosSpline, RXSpline3 TargetSpline, RXSpline3 UpSpline, RXSpline1 FOVSpline)
        {
            mStartTime = StartTime;
            mEndTime = EndTime;
            mPosSpline = PosSpline;
            mTargetSpline = TargetSpline;
            mUpSpline = UpSpline;
            mFOVSpline = FOVSpline;
        }


        public float StartTime
        {
            get { return mStartTime; }
        }

        public float EndTime
        {
            get { return mEndTime; }
        }

        public RXSpline3 PosSpline
        {
            get { return mPosSpline; }
        }

        public RXSpline3 TargetSpline
        {
            get { return mTargetSpline; }
        }

        public RXSpline3 UpSpline
        {
            get { return mUpSpline; }
        }

        public RXSpline1 FOVSpline
        {
            get { return mFOVSpline; }
        }

    }
}
