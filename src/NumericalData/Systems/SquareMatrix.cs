/*
 * Read-only square matrix over a two-dimensional array.
 */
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
            // The caller's array is stored as is, so later changes to it show through the indexer.
            this.elements = elements;
        }

        public double this[int row, int column]
        {
            get { return elements[row, column]; }
        }
    }
}
