/*
 * Holds the data for one timed light movement: a start time, an end time and a position spline.
 * All three are set in the constructor and are only readable afterwards.
 */
using Microsoft.DirectX;

namespace RXEngine {
        
        public class RXLightPath {
                
                private float mStartTime;
                private float mEndTime;
                
                private RXSpline3 mPosSpline;
                
                /// <summary>
                /// Values are stored as given, with no check on their order or on the spline.
                /// </summary>
                public RXLightPath(float StartTime,float EndTime,RXSpline3 PosSpline) {
                        mStartTime = StartTime;
                        mEndTime = EndTime;
                        mPosSpline = PosSpline;
                }
                
                public float StartTime {
                        get {
                                return mStartTime;
                        }
                }
                public float EndTime {
                        get {
                                return mEndTime;
                        }
                }
                
                public RXSpline3 PosSpline {
                        get {
                                return mPosSpline;
                        }
                }
        }
        
}
