using System;

namespace NumericalData.Systems
{
    /// <summary>
    /// Вектор вещественных чисел.
    /// </summary>
    [Serializable]
    public class Vector
    {
        internal double[] elements;

        public Vector(params double[] elements)
        {
            this.elements = elements;
        }

        public int Size
        {
            get { return elements.Length; }
        }

        public double this[int index]
        {
            get { return elements[index]; }
        }

        /// <summary>
        /// Вектор размерности size; одни и те же аргументы дают один и тот же вектор.
        /// </summary>
        public static Vector Generate(int size, double startXi)
        {
            double[] elements = new double[size];
            for (int i = 0; i < size; i++)
            {
                elements[i] = 10.0 * Math.Sin(startXi * (i + 1));
            }
            return new Vector(elements);
        }
    }
}
