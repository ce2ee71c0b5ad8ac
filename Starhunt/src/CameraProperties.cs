/*
 * Holds read-only settings for a camera over the time span from StartTime to EndTime: a focus
 * spline of type RXSpline2 and a brightness spline of type RXSpline1, all fixed at construction.
 */
using RXEngine;

namespace Starhunt
{
    class CameraProperties
    {
        private float mStartTime;
        public float StartTime
        {
            get { return mStartTime; }
        }

        private float mEndTime;
        public float EndTime
        {
            get { return mEndTime; }
        }

        private RXSpline2 mFocusSpline;
        public RXSpline2 FocusSpline
        {
            get { return mFocusSpline; }
        }

        private RXSpline1 mBrightnessSpline;
        public RXSpline1 BrightnessSpline
        {
            get { return mBrightnessSpline; }
        }


        /// <summary>
        /// Stores the values as given, with no check that EndTime follows StartTime.
        /// </summary>
        public CameraProperties(float StartTime, float EndTime, RXSpline2 FocusSpline, RXSpline1 BrightnessSpline)
        {
            mStartTime = StartTime;
            mEndTime = EndTime;
            mFocusSpline = FocusSpline;
            mBrightnessSpline = BrightnessSpline;
        }


    }
}
