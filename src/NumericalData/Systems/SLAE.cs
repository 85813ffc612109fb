using System;

namespace NumericalData.Systems
{
    /// <summary>
    /// Система линейных алгебраических уравнений Ax = b.
    /// </summary>
    [Serializable]
    public class SLAE
    {
        public SquareMatrix Matrix { get; private set; }

        /// <summary>
        /// Вектор b; он же начальное приближение, когда старт не нулевой.
        /// </summary>
        public Vector InitialVector { get; private set; }

        public SLAE(SquareMatrix matrix, Vector initialVector)
        {
            Matrix = matrix;
            InitialVector = initialVector;
        }
    }
}
