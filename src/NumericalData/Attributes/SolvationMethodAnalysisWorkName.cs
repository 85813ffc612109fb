/*
 * Gives an iteration method class the display name that the reflection helpers use as its
 * dictionary key and statistics name.
 */
using System;

namespace NumericalData.Attributes
{
    /// <summary>
    /// Рабочее имя класса метода итераций.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SolvationMethodAnalysisWorkName : Attribute
    {
        public string WorkName { get; private set; }

        public SolvationMethodAnalysisWorkName(string workName)
        {
            WorkName = workName;
        }
    }
}
