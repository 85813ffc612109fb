/*
 * Computes, for each property, a running sum and a running sum of squares over a list of answer
 * objects, and every value must parse as a double. ColumnStatistics seeds two zero-filled arrays,
 * one slot per property, from the index sequences and passes them to AccumulateStatistics. That
 * method walks the answers in order; for each answer, PropertyValueSequence reads every property,
 * turns it into text and parses it back, and the mapping closures add each value and its square
 * slot by slot. The sequences are hand-written state machines on GeneratedSequenceBase.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using GraphEntities;
using NumericalData.Systems;
using NumericalData.Exceptions;
namespace Solvation.Analysis
{
  internal static class StatisticsHelpers
  {
    [Serializable]
    internal class NameMatcher : FSharpFunc<Tuple<string, Points, Points>, bool>
    {
      public string name;
      
      internal NameMatcher(string name)
      {
        this.name = name;
      }
      
      /// <summary>
      /// Ordinal, case-sensitive comparison on the tuple's first item; a null name matches only a
      /// null first item.
      /// </summary>
      public override bool Invoke(Tuple<string, Points, Points> tupledArg)
      {
        return string.Equals(this.name, tupledArg.Item1);
      }
    }

    /// <summary>
    /// Lazily yields one double per property for the answer at iterIndex, in the order of the
    /// properties array; ToString and double.TryParse both follow the current culture.
    /// </summary>
    internal sealed class PropertyValueSequence<T> : GeneratedSequenceBase<double> where T : BaseAnswer
    {
      public List<T> answers;
      
      public PropertyInfo[] properties;
      
      public int iterIndex;
      
      public PropertyInfo property;
      
      public double propertyValue;
      
      public bool parsed;
      
      public Tuple<bool, double> parseResult;
      
      /// <summary>
      /// Opened on the first GenerateNext call and disposed when the properties run out or the
      /// sequence is closed.
      /// </summary>
      public IEnumerator<PropertyInfo> enumerator;
      /// <summary>
      /// State marker: 0 before the first step, 1 right after the enumerator is opened, 2 after a
      /// value was yielded, 3 once finished.
      /// </summary>
      public int pc;
      public double current;
      
      public PropertyValueSequence(List<T> answers, PropertyInfo[] properties, int iterIndex, PropertyInfo property, double propertyValue, bool parsed, Tuple<bool, double> parseResult, IEnumerator<PropertyInfo> enumerator, int pc, double current)
      {
        this.answers = answers;
        this.properties = properties;
        this.iterIndex = iterIndex;
        this.property = property;
        this.propertyValue = propertyValue;
        this.parsed = parsed;
        this.parseResult = parseResult;
        this.enumerator = enumerator;
        this.pc = pc;
        this.current = current;
      }
      
      /// <summary>
      /// Each call resumes from pc. In state 2 it clears the previous property's fields, and in
      /// state 0 it opens the enumerator. It then advances once and returns 1 with that property's
      /// value, or returns 0 when done. For two properties holding 1.5 and 2, the calls yield 1.5,
      /// then 2, then end.
      /// </summary>
      public override int GenerateNext(ref IEnumerable<double> next)
      {
        if (this.pc == 3)
        {
          this.current = 0.0;
          return 0;
        }
        if (this.pc != 1)
        {
          if (this.pc == 2)
          {
            this.parsed = false;
            this.propertyValue = 0.0;
            this.parseResult = null;
            this.property = null;
          }
          else
          {
            this.enumerator = ((IEnumerable<PropertyInfo>)this.properties).GetEnumerator();
            this.pc = 1;
          }
          if (this.enumerator.MoveNext())
          {
            this.property = this.enumerator.Current;
            double value = 0.0;
            this.parseResult = new Tuple<bool, double>(double.TryParse(this.property.GetValue(this.answers[this.iterIndex], null).ToString(), out value), value);
            this.propertyValue = this.parseResult.Item2;
            this.parsed = this.parseResult.Item1;
            // A value that does not parse as a double raises
            // StatisticsAnswerHasInconvertibleProperties, which stops the whole accumulation.
            if (!this.parsed)
              Operators.Raise<Unit>(new StatisticsAnswerHasInconvertibleProperties());
            this.pc = 2;
            this.current = this.propertyValue;
            return 1;
          }
        }
        // Reached once the properties are exhausted; clearing the enumerator and setting state 3
        // makes later calls return 0 at once.
        this.pc = 3;
        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<PropertyInfo>>(this.enumerator);
        this.enumerator = null;
        this.pc = 3;
        this.current = 0.0;
        return 0;
      }
      
      /// <summary>
      /// Disposes the enumerator only if enumeration started. pc is set to 3 before disposing, so a
      /// throwing Dispose cannot loop again. The caught exception is unwrapped from
      /// RuntimeWrappedException and rethrown after the state is settled.
      /// </summary>
      public override void Close()
      {
        Exception exception = null;
        while (this.pc != 3)
        {
          try
          {
            if (this.pc != 0)
            {
              this.pc = 3;
              LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<PropertyInfo>>(this.enumerator);
            }
            this.pc = 3;
            this.current = 0.0;
          }
          catch (Exception ex)
          {
            object obj = ex is RuntimeWrappedException ? ((RuntimeWrappedException)ex).WrappedException : ex;
            exception = (Exception)obj;
          }
        }
        if (exception != null)
        {
          throw exception;
        }
      }
      
      /// <summary>
      /// True for an enumeration that has started but not finished, which is when the enumerator
      /// still needs disposing.
      /// </summary>
      public override bool CheckClose
      {
        get
        {
          return this.pc != 0 && this.pc != 3;
        }
      }
      
      public override double LastGenerated
      {
        get
        {
          return this.current;
        }
      }
      
      /// <summary>
      /// Every new enumeration starts from state 0 on the same answers, properties and index, so
      /// the property values are read again.
      /// </summary>
      public override IEnumerator<double> GetFreshEnumerator()
      {
        return new PropertyValueSequence<T>(this.answers, this.properties, this.iterIndex, null, 0.0, false, null, null, 0, 0.0);
      }
    }

    internal class AddPropertyValue : OptimizedClosures.FSharpFunc<int, double, double>
    {
      public double[] propValues;
      
      internal AddPropertyValue(double[] propValues)
      {
        this.propValues = propValues;
      }
      
      /// <summary>
      /// Used with MapIndexed: each running sum gains the value at its own property index, so
      /// propValues must be at least as long as the sums array.
      /// </summary>
      public override double Invoke(int propIndex, double sum)
      {
        return sum + this.propValues[propIndex];
      }
    }

    internal class AddSquaredPropertyValue : OptimizedClosures.FSharpFunc<int, double, double>
    {
      public double[] propValues;
      
      internal AddSquaredPropertyValue(double[] propValues)
      {
        this.propValues = propValues;
      }
      
      /// <summary>
      /// Like AddPropertyValue but adds the square; for values 3 and -2 the two sums grow by 9 and
      /// 4.
      /// </summary>
      public override double Invoke(int propIndex, double sum)
      {
        return sum + Math.Pow(this.propValues[propIndex], 2.0);
      }
    }

    [Serializable]
    internal class AccumulateStatistics<T> : OptimizedClosures.FSharpFunc<List<T>, PropertyInfo[], double[], double[], int, Tuple<double[], double[]>> where T : BaseAnswer
    {
      public List<T> oneDimentionAnswers;
      
      internal AccumulateStatistics(List<T> oneDimentionAnswers)
      {
        this.oneDimentionAnswers = oneDimentionAnswers;
      }
      
      /// <summary>
      /// The loop runs iterIndex up to the last index of oneDimentionAnswers but reads values from
      /// answers, so answers needs at least that many items. Each pass replaces both arrays with
      /// new ones. With answers (1,2) and (3,4) and zero seeds, it returns sums [4,6] and squared
      /// sums [10,20]. If iterIndex is already past the end, the seeds come back unchanged.
      /// </summary>
      public override Tuple<double[], double[]> Invoke(List<T> answers, PropertyInfo[] properties, double[] avgVals, double[] dispVals, int iterIndex)
      {
        while (iterIndex <= this.oneDimentionAnswers.Count - 1)
        {
          double[] propValues = SeqModule.ToArray<double>(new PropertyValueSequence<T>(answers, properties, iterIndex, null, 0.0, false, null, null, 0, 0.0));
          avgVals = ArrayModule.MapIndexed<double, double>(new AddPropertyValue(propValues), avgVals);
          dispVals = ArrayModule.MapIndexed<double, double>(new AddSquaredPropertyValue(propValues), dispVals);
          iterIndex = iterIndex + 1;
        }
        return new Tuple<double[], double[]>(avgVals, dispVals);
      }
    }

    /// <summary>
    /// Yields 0.0 once for each integer from 1 to properties.Length, giving one zero per property:
    /// three properties give [0,0,0], and none gives an empty array.
    /// </summary>
    internal sealed class PropertyIndexSequence : GeneratedSequenceBase<double>
    {
      public PropertyInfo[] properties;
      
      public int index;
      
      public IEnumerator<int> enumerator;
      public int pc;
      public double current;
      
      public PropertyIndexSequence(PropertyInfo[] properties, int index, IEnumerator<int> enumerator, int pc, double current)
      {
        this.properties = properties;
        this.index = index;
        this.enumerator = enumerator;
        this.pc = pc;
        this.current = current;
      }
      
      public override int GenerateNext(ref IEnumerable<double> next)
      {
        if (this.pc == 3)
        {
          this.current = 0.0;
          return 0;
        }
        if (this.pc != 1)
        {
          if (this.pc == 2)
          {
            this.index = 0;
          }
          else
          {
            // RangeInt32(1, 1, n) counts from 1 to n inclusive, so the number of zeros equals the
            // property count.
            this.enumerator = Operators.OperatorIntrinsics.RangeInt32(1, 1, this.properties.Length).GetEnumerator();
            this.pc = 1;
          }
          if (this.enumerator.MoveNext())
          {
            this.index = this.enumerator.Current;
            this.pc = 2;
            this.current = 0.0;
            return 1;
          }
        }
        this.pc = 3;
        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.enumerator);
        this.enumerator = null;
        this.pc = 3;
        this.current = 0.0;
        return 0;
      }
      
      /// <summary>
      /// Same close protocol as PropertyValueSequence: dispose if started, settle at state 3, then
      /// rethrow any unwrapped exception.
      /// </summary>
      public override void Close()
      {
        Exception exception = null;
        while (this.pc != 3)
        {
          try
          {
            if (this.pc != 0)
            {
              this.pc = 3;
              LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.enumerator);
            }
            this.pc = 3;
            this.current = 0.0;
          }
          catch (Exception ex)
          {
            object obj = ex is RuntimeWrappedException ? ((RuntimeWrappedException)ex).WrappedException : ex;
            exception = (Exception)obj;
          }
        }
        if (exception != null)
        {
          throw exception;
        }
      }
      
      public override bool CheckClose
      {
        get
        {
          return this.pc != 0 && this.pc != 3;
        }
      }
      
      public override double LastGenerated
      {
        get
        {
          return this.current;
        }
      }
      
      public override IEnumerator<double> GetFreshEnumerator()
      {
        return new PropertyIndexSequence(this.properties, 0, null, 0, 0.0);
      }
    }

    /// <summary>
    /// Behaves like PropertyIndexSequence; ColumnStatistics uses it to seed the squared-sum array.
    /// </summary>
    internal sealed class PropertyIndexSequenceSecond : GeneratedSequenceBase<double>
    {
      public PropertyInfo[] properties;
      
      public int index;
      
      public IEnumerator<int> enumerator;
      public int pc;
      public double current;
      
      public PropertyIndexSequenceSecond(PropertyInfo[] properties, int index, IEnumerator<int> enumerator, int pc, double current)
      {
        this.properties = properties;
        this.index = index;
        this.enumerator = enumerator;
        this.pc = pc;
        this.current = current;
      }
      
      public override int GenerateNext(ref IEnumerable<double> next)
      {
        if (this.pc == 3)
        {
          this.current = 0.0;
          return 0;
        }
        if (this.pc != 1)
        {
          if (this.pc == 2)
          {
            this.index = 0;
          }
          else
          {
            this.enumerator = Operators.OperatorIntrinsics.RangeInt32(1, 1, this.properties.Length).GetEnumerator();
            this.pc = 1;
          }
          if (this.enumerator.MoveNext())
          {
            this.index = this.enumerator.Current;
            this.pc = 2;
            this.current = 0.0;
            return 1;
          }
        }
        this.pc = 3;
        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.enumerator);
        this.enumerator = null;
        this.pc = 3;
        this.current = 0.0;
        return 0;
      }
      
      public override void Close()
      {
        Exception exception = null;
        while (this.pc != 3)
        {
          try
          {
            if (this.pc != 0)
            {
              this.pc = 3;
              LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(this.enumerator);
            }
            this.pc = 3;
            this.current = 0.0;
          }
          catch (Exception ex)
          {
            object obj = ex is RuntimeWrappedException ? ((RuntimeWrappedException)ex).WrappedException : ex;
            exception = (Exception)obj;
          }
        }
        if (exception != null)
        {
          throw exception;
        }
      }
      
      public override bool CheckClose
      {
        get
        {
          return this.pc != 0 && this.pc != 3;
        }
      }
      
      public override double LastGenerated
      {
        get
        {
          return this.current;
        }
      }
      
      /// <summary>
      /// Every new enumeration restarts from state 0.
      /// </summary>
      public override IEnumerator<double> GetFreshEnumerator()
      {
        return new PropertyIndexSequenceSecond(this.properties, 0, null, 0, 0.0);
      }
    }

    [Serializable]
    internal class ColumnStatistics<T> : OptimizedClosures.FSharpFunc<List<T>, PropertyInfo[], int, Tuple<double[], double[]>> where T : BaseAnswer
    {
      internal ColumnStatistics()
      {
      }
      
      /// <summary>
      /// Both seeds are zero arrays of length properties.Length, and accumulation starts at the
      /// first answer, so the result pairs each property's sum with its sum of squares over the
      /// whole list. The same list serves as both the loop bound and the value source.
      /// </summary>
      public override Tuple<double[], double[]> Invoke(List<T> oneDimentionAnswers, PropertyInfo[] properties, int propertyIndex)
      {
        AccumulateStatistics<T> accumulate = new AccumulateStatistics<T>(oneDimentionAnswers);
        return accumulate.Invoke(oneDimentionAnswers, properties, SeqModule.ToArray<double>(new PropertyIndexSequence(properties, 0, null, 0, 0.0)), SeqModule.ToArray<double>(new PropertyIndexSequenceSecond(properties, 0, null, 0, 0.0)), 0);
      }
    }

    [Serializable]
    internal class PointsFactory : FSharpFunc<int, Points>
    {
      internal PointsFactory()
      {
      }
      
      /// <summary>
      /// The index is ignored; each call returns a new, empty Points.
      /// </summary>
      public override Points Invoke(int i)
      {
        return new Points();
      }
    }

    [Serializable]
    internal class DefaultPointsFactory : FSharpFunc<int, Points>
    {
      internal DefaultPointsFactory()
      {
      }
      
      /// <summary>
      /// Same behaviour as PointsFactory: a new Points on every call, whatever the index.
      /// </summary>
      public override Points Invoke(int i)
      {
        return new Points();
      }
    }
  }
}
