using System;
using System.Collections.Generic;

namespace GraphEntities
{
    /// <summary>
    /// Точка графика: x - размерность системы, y - значение.
    /// </summary>
    [Serializable]
    public class Point
    {
        public double X { get; private set; }

        public double Y { get; private set; }

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// Набор точек одного графика.
    /// </summary>
    [Serializable]
    public class Points : List<Point>
    {
    }
}
