// Stand-in for Curvy (FluffyUnderware.Curvy): a spline of straight segments through control points, parametrised by arc length.
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public class CurvySpline : MonoBehaviour
    {
        private Vector3[] localPoints = new Vector3[0];

        public bool Closed { get; set; }

        public float Length
        {
            get
            {
                Vector3[] points = WorldPoints();
                float length = 0f;
                for (int i = 0; i < SegmentCount(points); i++)
                {
                    length += Vector3.Distance(points[i], points[(i + 1) % points.Length]);
                }
                return length;
            }
        }

        // Points in the local space of the spline's transform.
        public void SetControlPoints(params Vector3[] points)
        {
            localPoints = points == null ? new Vector3[0] : (Vector3[])points.Clone();
        }

        public Vector3 Interpolate(float relative)
        {
            Vector3[] points = WorldPoints();
            if (points.Length == 0)
            {
                return transform.position;
            }
            int segment;
            float t;
            Locate(points, relative, out segment, out t);
            if (segment < 0)
            {
                return points[0];
            }
            return Vector3.Lerp(points[segment], points[(segment + 1) % points.Length], t);
        }

        public Vector3 GetTangent(float relative)
        {
            Vector3[] points = WorldPoints();
            int segment;
            float t;
            Locate(points, relative, out segment, out t);
            if (segment < 0)
            {
                return transform.forward;
            }
            return (points[(segment + 1) % points.Length] - points[segment]).normalized;
        }

        public Quaternion GetOrientation(float relative)
        {
            // Faces along the segment with the spline transform's up as up; Curvy instead turns by
            // the up vectors the spline computes along the curve.
            return Quaternion.LookRotation(GetTangent(relative), transform.up);
        }

        private Vector3[] WorldPoints()
        {
            Vector3[] world = new Vector3[localPoints.Length];
            for (int i = 0; i < world.Length; i++)
            {
                world[i] = transform.TransformPoint(localPoints[i]);
            }
            return world;
        }

        private int SegmentCount(Vector3[] points)
        {
            if (points.Length < 2)
            {
                return 0;
            }
            return Closed ? points.Length : points.Length - 1;
        }

        // Finds the segment (of non-zero length) holding the share `relative` of the length, and the fraction along it.
        // segment = -1 when the spline has no length. `relative` is clamped to 0..1; the SplineController wraps round a closed loop.
        private void Locate(Vector3[] points, float relative, out int segment, out float t)
        {
            int count = SegmentCount(points);
            float[] lengths = new float[count];
            float total = 0f;
            for (int i = 0; i < count; i++)
            {
                lengths[i] = Vector3.Distance(points[i], points[(i + 1) % points.Length]);
                total += lengths[i];
            }
            segment = -1;
            t = 0f;
            if (total <= 0f)
            {
                return;
            }
            float r = Mathf.Clamp01(relative);
            float distance = r * total;
            for (int i = 0; i < count; i++)
            {
                if (lengths[i] <= 0f)
                {
                    continue;
                }
                segment = i;
                if (distance < lengths[i])
                {
                    t = distance / lengths[i];
                    return;
                }
                distance -= lengths[i];
            }
            t = 1f;
        }
    }
}
