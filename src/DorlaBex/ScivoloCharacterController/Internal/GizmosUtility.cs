/*
 * Draws gizmo wireframes from line segments: a circle around a normal, a capsule between two
 * sphere centers, and a flat grid. Each curve steps an angle, combines two radius-scaled axes by
 * cosine and sine, and keeps the previous point so each step draws one chord. Gizmos.color and
 * Gizmos.matrix are used as they stand.
 */
using UnityEngine;

namespace DorlaBex.ScivoloCharacterController.Internal
{
    public static class GizmosUtility
    {
        public static readonly Color defaultColliderColor = new Color(0.568f, 0.956f, 0.545f, 0.752f);

        public static void DrawCircle(Vector3 center, Vector3 normal, float radius, int resolution = 9)
        {
            // A halfway slerp from normal to its opposite lies at 90 degrees to normal, and
            // crossing the two gives the second in-plane axis. Both axes scale with the normal's
            // length.
            var perpendicular = Vector3.Slerp(normal, -normal, 0.5f);
            var upperRight = Vector3.Cross(normal, perpendicular);

            perpendicular *= radius;
            upperRight *= radius;

            float a = 0.0f;
            float deltaA = 0.5f * Mathf.PI / resolution;

            float cos = 1.0f;
            float sin = 0.0f;

            var rDown = center + cos * perpendicular + sin * upperRight;
            var lUp = center - cos * perpendicular + sin * upperRight;
            var rUp = center + cos * perpendicular - sin * upperRight;
            var lDown = center - cos * perpendicular - sin * upperRight;

            // Each pass draws one chord of a quarter turn and mirrors it by sign into the four
            // quadrants, so resolution 9 draws 36 chords of 10 degrees each.
            for (int i = 0; i < resolution; i++)
            {
                a += deltaA;
                cos = Mathf.Cos(a);
                sin = Mathf.Sin(a);

                var _rDown = center + cos * perpendicular + sin * upperRight;
                var _lUp = center - cos * perpendicular + sin * upperRight;
                var _rUp = center + cos * perpendicular - sin * upperRight;
                var _lDown = center - cos * perpendicular - sin * upperRight;

                Gizmos.DrawLine(rDown, _rDown);
                Gizmos.DrawLine(lUp, _lUp);
                Gizmos.DrawLine(rUp, _rUp);
                Gizmos.DrawLine(lDown, _lDown);

                rDown = _rDown;
                lUp = _lUp;
                rUp = _rUp;
                lDown = _lDown;
            }
        }

        public static void DrawWireCapsule(Vector3 lowerCenter, Vector3 upperCenter, float radius, int resolution = 9)
        {
            // Resolution counts segments per quarter turn, so 9 gives 36 steps of 10 degrees
            // around the full turn.
            int maxResolution = 4 * resolution;

            var axis = (upperCenter - lowerCenter).normalized;
            // Coincident centers give a zero axis, so up is used instead.
            if (axis.magnitude == 0.0f) axis = Vector3.up;

            var qAxis = Quaternion.FromToRotation(Vector3.up, axis);
            // This perpendicular runs along the axis, while upperRight and upperUp lie across it.
            // lr traces the end rings, and lu and ru trace arcs in two planes that hold the axis.
            var perpendicular = radius * axis;
            var upperRight = radius * (qAxis * Vector3.right);
            var upperUp = radius * (qAxis * Vector3.forward);

            float a = 0.0f;
            float cos = Mathf.Cos(a);
            float sin = Mathf.Sin(a);
            float deltaA = 2.0f * Mathf.PI / maxResolution;

            var lr = cos * upperRight + sin * upperUp;
            var lu = cos * upperRight + sin * perpendicular;
            var ru = cos * upperUp + sin * perpendicular;

            for (int i = 0; i < maxResolution; i++)
            {
                // True when i is a multiple of resolution, which gives four side lines at 0, 90,
                // 180 and 270 degrees; for resolution 9 that is i = 0, 9, 18 and 27.
                if (4 * i % maxResolution == 0)
                    Gizmos.DrawLine(upperCenter + lr, lowerCenter + lr);

                a += deltaA;
                cos = Mathf.Cos(a);
                sin = Mathf.Sin(a);

                var _lr = cos * upperRight + sin * upperUp;
                var _lu = cos * upperRight + sin * perpendicular;
                var _ru = cos * upperUp + sin * perpendicular;

                Gizmos.DrawLine(lowerCenter + lr, lowerCenter + _lr);
                Gizmos.DrawLine(upperCenter + lr, upperCenter + _lr);

                // Over the first half-turn the sine is never negative, so those arcs bulge along
                // the axis and form the upper cap; the rest form the lower cap.
                if (2 * i < maxResolution)
                {
                    Gizmos.DrawLine(upperCenter + lu, upperCenter + _lu);
                    Gizmos.DrawLine(upperCenter + ru, upperCenter + _ru);
                }
                else
                {
                    Gizmos.DrawLine(lowerCenter + lu, lowerCenter + _lu);
                    Gizmos.DrawLine(lowerCenter + ru, lowerCenter + _ru);
                }

                lr = _lr;
                lu = _lu;
                ru = _ru;
            }
        }

        public static void DrawGrid(Vector3 center, Vector3 sideA, Vector3 sideB, int subdivisions = 1)
        {
            // Origin is the corner both sides start from, and rays start at fractions of the other
            // side, so 2 subdivisions give three rays each way, at 0, 0.5 and 1.
            var origin = center - 0.5f * (sideB + sideA);
            var unit = 1f / subdivisions;

            for (int i = 0; i < subdivisions + 1; i++)
            {
                Gizmos.DrawRay(origin + i * unit * sideB, sideA);
                Gizmos.DrawRay(origin + i * unit * sideA, sideB);
            }
        }
    }
}
