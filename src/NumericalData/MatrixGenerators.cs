using System;
using NumericalData.Systems;

namespace NumericalData
{
    [Serializable]
    public class MatrixGenerators<T>
    {
        /// <summary>
        /// Матрица со строгим диагональным преобладанием; одни и те же аргументы дают одну и ту же матрицу.
        /// </summary>
        public static SquareMatrix GenerateMatrixWithDiagonalDominance(int size, double startXi)
        {
            double[,] elements = new double[size, size];
            for (int i = 0; i < size; i++)
            {
                double rowSum = 0.0;
                for (int j = 0; j < size; j++)
                {
                    if (i == j) continue;
                    elements[i, j] = Math.Cos(startXi * (i * size + j + 1));
                    rowSum += Math.Abs(elements[i, j]);
                }
                elements[i, i] = rowSum + 1.0;
            }
            return new SquareMatrix(elements);
        }
    }
}
