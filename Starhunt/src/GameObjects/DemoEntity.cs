/*
 * An entity that, once given an ObjectPath, takes its position from the path's position spline on
 * each Update. It builds its orientation with RXMatrix.FromYPR from the orientation spline's
 * point, then runs the base update. With no path set, it behaves as a plain RXStandartEntity.
 */
using System;
using RXEngine;

namespace Starhunt.GameObjects
{
    class DemoEntity : RXStandartEntity
    {
        ObjectPath mPath = null;

        public override void Update()
        {
            if (mPath != null)
            {
                // Example: for a path from 10 s to 20 s, time 15 s gives 0.5. Past 20 s the value
                // is capped at 1, so the entity rests at the path end. Before 10 s the value is
                // negative and is passed on uncapped.
                float timeScale = ((float)RXCore.Timer.CurrentSeconds - mPath.StartTime) / (mPath.EndTime - mPath.StartTime);

                if (timeScale > 1)
                {
                    timeScale = 1;
                }

                Position = mPath.PosSpline.GetPointAt(timeScale);
                Orientation = RXMatrix.FromYPR(mPath.OrientationSpline.GetPointAt(timeScale));
            }

            base.Update();
        }

        /// <summary>
        /// Takes an object, matching the object-parameter signature the RXAction callbacks use
        /// here. Only an exact ObjectPath is accepted and anything else is ignored, while null
        /// throws NullReferenceException from GetType.
        /// </summary>
        public void SetPath(Object Param)
        {
            if (Param.GetType() != typeof(ObjectPath))
            {
                return;
            }
            mPath = (ObjectPath)Param;
        }

    }
}
