using System;

namespace NumericalData.Systems
{
    /// <summary>
    /// Квадратная матрица.
    /// </summary>
    [Serializable]
    public class SquareMatrix
    {
        internal double[,] elements;

        public SquareMatrix(double[,] elements)
        {
            this.elements = elements;
        }

        public int Size
        {
            get { return elements.GetLength(0); }
        }

        public double this[int row, int column]
        {
            get { return elements[row, column]; }
        }
    }
}
