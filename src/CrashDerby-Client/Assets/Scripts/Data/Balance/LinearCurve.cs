/*
 * Serializable straight-line curve; with Slope 3 and ValueAtZero 1, ValueAt(2) returns 7.
 */
using System;

namespace Crashers
{
    [Serializable]
    public class LinearCurve
    {
        public float Slope;
        public float ValueAtZero;

        public float ValueAt (float x)
        {
            return ValueAtZero + x * Slope;
        }
    }
}
