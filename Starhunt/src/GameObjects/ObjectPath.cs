/*
 * Fixed time window plus position and orientation splines that DemoEntity.Update samples at the
 * fraction of the window that has passed.
 */
using RXEngine;

namespace Starhunt.GameObjects
{
    class ObjectPath
    {
        /// <summary>
        /// Times are on the RXCore.Timer.CurrentSeconds scale. Start and end must differ, because
        /// DemoEntity divides by their difference.
        /// </summary>
        private float mStartTime;
        private float mEndTime;
        private RXSpline3 mPosSpline;
        /// <summary>
        /// DemoEntity turns this spline's points into a rotation matrix with RXMatrix.FromYPR.
        /// </summary>
        private RXSpline3 mOrientationSpline;

        public ObjectPath(float StartTime, float EndTime, RXSpline3 PosSpline, RXSpline3 OrientationSpline)
        {
            mStartTime = StartTime;
            mEndTime = EndTime;
            mPosSpline = PosSpline;
            mOrientationSpline = OrientationSpline;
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

        public RXSpline3 OrientationSpline
        {
            get { return mOrientationSpline; }
        }

    }
}
