/*
 * Bundles a one-argument delegate with a time, a thread flag and a parameter for later execution.
 * Eight constructors cover every combination of the optional values. Any value that is not passed
 * takes a default: the time becomes RXCore.Timer.CurrentSeconds at construction, the thread flag
 * false and the parameter null. All fields are set once and exposed read-only.
 */
namespace RXEngine {
        
        ///summary> Contains function stuff for timing events</summary>
        public class RXAction {
                
                /// <summary>
                /// Delegate invoked with mParam.
                /// </summary>
                private RXActionDelegate mAction;
                /// <summary>
                /// Time in the same seconds scale as RXCore.Timer.CurrentSeconds, which is the
                /// default value.
                /// </summary>
                private double mTime;
                private bool mThread;
                /// <summary>
                /// Passed to the delegate as its single argument; may be null.
                /// </summary>
                private object mParam;

                ///summary> Delegate for an action taking one parameter</summary>
                public delegate void RXActionDelegate(object param);
                
                ///summary> Public access to action</summary>
                public RXActionDelegate Action {
                        get {
                                return mAction;
                        }
                }
                
                ///summary> Public access to time</summary>
                public double Time {
                        get {
                                return mTime;
                        }
                }

                ///summary> Public access to thread status</summary>
                public bool Thread {
                        get {
                                return mThread;
                        }
                }
                
                ///summary> Public access to action-parameter</summary>
                public object Param {
                        get {
                                return mParam;
                        }
                }
                
                /// <summary>
                /// With no time given, the action is stamped with the timer's current time.
                /// </summary>
                public RXAction(RXActionDelegate action) {
                        mTime = RXCore.Timer.CurrentSeconds;
                        mAction = action;
                        mThread = false;
                        mParam = null;
                }
                
                /// <summary>
                /// Example of overload choice: new RXAction(a, 5.0) or new RXAction(a, 3) binds to
                /// the double overload and sets the time, and true binds to the bool overload. Only
                /// other argument types reach this one as the parameter.
                /// </summary>
                public RXAction(RXActionDelegate action, object param) {
                        mTime = RXCore.Timer.CurrentSeconds;
                        mAction = action;
                        mThread = false;
                        mParam = param;
                }
                
                public RXAction(RXActionDelegate action, double time) {
                        mTime = time;
                        mAction = action;
                        mThread = false;
                        mParam = null;
                }
                
                public RXAction(RXActionDelegate action, object param, double time) {
                        mTime = time;
                        mAction = action;
                        mThread = false;
                        mParam = param;
                }
                
                /// <summary>
                /// With the thread flag set, the queue runs the action on a thread of its own. The
                /// default is false.
                /// </summary>
                public RXAction(RXActionDelegate action, bool thread) {
                        // With no time given, the action is stamped with the timer's current time.
                        mTime = RXCore.Timer.CurrentSeconds;
                        mAction = action;
                        mThread = thread;
                        mParam = null;
                }
                
                public RXAction(RXActionDelegate action, object param, bool thread) {
                        mTime = RXCore.Timer.CurrentSeconds;
                        mAction = action;
                        mThread = thread;
                        mParam = param;
                }
                
                public RXAction(RXActionDelegate action, double time, bool thread) {
                        mTime = time;
                        mAction = action;
                        mThread = thread;
                        mParam = null;
                }                
                
                /// <summary>
                /// Takes every value explicitly and uses no defaults.
                /// </summary>
                public RXAction(RXActionDelegate action, object param, double time, bool thread) {
                        mTime = time;
                        mAction = action;
                        mThread = thread;
                        mParam = param;
                }            
        }
}
