// Stand-in for Curvy (FluffyUnderware.Curvy.Controllers): moves and faces its object along a CurvySpline each frame.
using System;
using UnityEngine;

namespace FluffyUnderware.Curvy.Controllers
{
    public class SplineController : MonoBehaviour
    {
        public CurvySpline Spline;
        public float Speed;
        private float relativePosition;

        public float RelativePosition
        {
            get
            {
                return relativePosition;
            }
            set
            {
                if (Spline == null)
                {
                    relativePosition = value;
                    return;
                }
                // There is no clamp mode: closed splines always wrap and open ones stop at the
                // ends, while Curvy's controller lets this be set.
                relativePosition = Spline.Closed ? value - (float)Math.Floor(value) : Mathf.Clamp01(value);
                transform.position = Spline.Interpolate(relativePosition);
                transform.rotation = Spline.GetOrientation(relativePosition);
            }
        }

        private void Update()
        {
            if (Spline == null)
            {
                return;
            }
            float length = Spline.Length;
            RelativePosition = length > 0f ? relativePosition + Speed * Time.deltaTime / length : relativePosition;
        }
    }
}
