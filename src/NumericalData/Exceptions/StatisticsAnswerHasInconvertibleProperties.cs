/*
 * Exception type with a parameterless constructor and a protected serialization constructor that
 * restores it from stored data; it adds no fields of its own.
 */
using System;
using System.Runtime.Serialization;

namespace NumericalData.Exceptions
{
    [Serializable]
    public class StatisticsAnswerHasInconvertibleProperties : Exception
    {
        public StatisticsAnswerHasInconvertibleProperties()
        {
        }

        protected StatisticsAnswerHasInconvertibleProperties(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
