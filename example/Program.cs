/*
 * Solves generated linear systems of each size from minSize to maxSize with every method the
 * reflection dictionary finds, then prints each method's statistics. For every marked answer
 * property it prints one line per system size with the average (Item2) and the deviation (Item3)
 * taken over that size's systems. Any argument left out falls back to its default.
 */
using System;
using System.Globalization;
using System.Linq;
using NumericalData.Reflection;
using NumericalData.SolvationMethods;
using NumericalData.Statistics;

// Arguments: min size, max size, systems per size, accuracy, max iterations.
int minSize = args.Length > 0 ? int.Parse(args[0]) : 3;
int maxSize = args.Length > 1 ? int.Parse(args[1]) : 8;
int systemsPerSize = args.Length > 2 ? int.Parse(args[2]) : 5;
// Parsing with the invariant culture lets "1e-6" or "0.001" parse the same way on machines whose
// decimal separator is a comma.
double accuracy = args.Length > 3 ? double.Parse(args[3], CultureInfo.InvariantCulture) : 1e-6;
int maxIterations = args.Length > 4 ? int.Parse(args[4]) : 1000;

var methods = SolvationMethodsReflection.GetAsyncableTraceableIterationMethodsDictionary()
    .Values.Cast<TraceableIterationMethod>().ToArray();
// The true argument starts every solve from the zero vector instead of from b; the callback runs
// once per generated system.
var statistics = SystemsSolvationsStatistics.GetStatisticsForFunctions(
    minSize, maxSize, systemsPerSize, accuracy, maxIterations, true,
    (size, system, refresher) => Console.WriteLine($"size {size}: system {system} solved"), null, methods);

foreach (var method in statistics)
{
    Console.WriteLine(method.m_methName);
    foreach (var property in method.m_tuplesByProperties)
    {
        Console.WriteLine($"  {property.Item1}");
        for (int i = 0; i < property.Item2.Count; i++)
        {
            Console.WriteLine($"    size {property.Item2[i].X}: average {property.Item2[i].Y:G6}, deviation {property.Item3[i].Y:G6}");
        }
    }
}
