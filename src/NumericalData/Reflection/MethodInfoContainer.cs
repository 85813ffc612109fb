using System;
using Microsoft.FSharp.Core;
using NumericalData.SolvationMethods;

namespace NumericalData.Reflection
{
    /// <summary>
    /// Обёртка для <see cref="Type"/> реализации метода, позволяющая использовать их как обьекты.
    /// </summary>
    [Serializable]
    public class MethodInfoContainer
    {
        /// <summary>
        /// Both fields are set only by the constructor and are exposed read-only through the
        /// properties below.
        /// </summary>
        internal IterationMethod method;
        internal string workName;

        /// <summary>
        /// Рабочее имя метода.
        /// </summary>
        public string m_methWorkName
        {
            get { return workName; }
        }

        /// <summary>
        /// Метод итераций, содержащийся в контейнере.
        /// </summary>
        public IterationMethod m_meth
        {
            get { return method; }
        }

        /// <summary>
        /// Создать обюект <see cref="MethodInfoContainer"/> из метода итераций.
        /// </summary>
        /// <param name="meth">Метод итераций.</param>
        public MethodInfoContainer(IterationMethod meth)
        {
            method = meth;
            // The name is read once here, so the container keeps it even if the method object
            // later changes.
            workName = ReflectOps.GetWorkName(meth);
        }
    }
}
