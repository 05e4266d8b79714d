/*
 * Gives the tagged Boxed<T> value comparison, hashing and equality that dispatch on its case tag,
 * and builds simulations that evaluate a key across the ranges of index keys. The build path runs
 * from A(head, tail, source) to FoldSimulation, then to the range overload of A, which creates one
 * IndexedSimulation per index. Each IndexedSimulation goes through BuildIndexedSimulation and
 * ListSimulation back into A with one key fewer, so each index key adds one array level.
 * ArrayStepSimulation assembles each level through CreateArraySimulation. A separate
 * CreateListSimulation overload collects the set of keys that depend on given keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;

namespace QualetoInterop
{
  internal static class SimulationHelpers
  {
    /// <summary>
    /// Orders two Boxed values by left's case. Both must be non-null and share that case, because
    /// right is cast to it without a check and a mismatch throws InvalidCastException. Scalars use
    /// F# generic comparison, and array cases use their own CompareTo with the generic comparer;
    /// tag 5 and any higher tag fall to the Array5 branch.
    /// </summary>
    internal static int CompareValues<T>(Boxed<T> left, Boxed<T> right, Unit unit)
    {
      switch (left.Tag)
      {
        case 0:
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<T>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, ((Boxed<T>.ScalarCase) left).xg, ((Boxed<T>.ScalarCase) right).xg);
        case 1:
          return ((Boxed<T>.Array1Case) left).xh.CompareTo(((Boxed<T>.Array1Case)right).xh, Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
        case 2:
          return ((Boxed<T>.Array2Case) left).xi.CompareTo(((Boxed<T>.Array2Case)right).xi, Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
        case 3:
          return ((Boxed<T>.Array3Case) left).xj.CompareTo(((Boxed<T>.Array3Case)right).xj, Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
        case 4:
          return ((Boxed<T>.Array4Case) left).xk.CompareTo(((Boxed<T>.Array4Case)right).xk, Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
        default:
          return ((Boxed<T>.Array5Case) left).xl.CompareTo(((Boxed<T>.Array5Case)right).xl, Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
      }
    }

    /// <summary>
    /// Same dispatch and same precondition as CompareValues, but the caller's comparer is passed to
    /// every case instead of the generic comparer.
    /// </summary>
    internal static int CompareValuesWith<T>(IComparer comparer, Boxed<T> left, Boxed<T> right, Unit unit)
    {
      switch (left.Tag)
      {
        case 0:
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<T>(comparer, ((Boxed<T>.ScalarCase) left).xg, ((Boxed<T>.ScalarCase) right).xg);
        case 1:
          return ((Boxed<T>.Array1Case) left).xh.CompareTo(((Boxed<T>.Array1Case)right).xh, comparer);
        case 2:
          return ((Boxed<T>.Array2Case) left).xi.CompareTo(((Boxed<T>.Array2Case)right).xi, comparer);
        case 3:
          return ((Boxed<T>.Array3Case) left).xj.CompareTo(((Boxed<T>.Array3Case)right).xj, comparer);
        case 4:
          return ((Boxed<T>.Array4Case) left).xk.CompareTo(((Boxed<T>.Array4Case)right).xk, comparer);
        default:
          return ((Boxed<T>.Array5Case) left).xl.CompareTo(((Boxed<T>.Array5Case)right).xl, comparer);
      }
    }

    /// <summary>
    /// Each case adds (tag &lt;&lt; 6) + (tag &gt;&gt; 2) to the hash of its content, so equal
    /// contents in different cases hash apart: tag 0 adds 0, tag 1 adds 64, and tag 5 adds 320 + 1
    /// = 321. The sum wraps on overflow under C#'s default unchecked arithmetic.
    /// </summary>
    internal static int HashValue<T>(IEqualityComparer comparer, Boxed<T> value, Unit unit)
    {
      int tag = 0;
      switch (value.Tag)
      {
        case 0:
          tag = 0;
          return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<T>(comparer, ((Boxed<T>.ScalarCase) value).xg) + ((tag << 6) + (tag >> 2)));
        case 1:
          Boxed<T>.Array1Case array1 = (Boxed<T>.Array1Case) value;
          tag = 1;
          return -1640531527 + (array1.xh.GetHashCode(comparer) + ((tag << 6) + (tag >> 2)));
        case 2:
          Boxed<T>.Array2Case array2 = (Boxed<T>.Array2Case) value;
          tag = 2;
          return -1640531527 + (array2.xi.GetHashCode(comparer) + ((tag << 6) + (tag >> 2)));
        case 3:
          Boxed<T>.Array3Case array3 = (Boxed<T>.Array3Case) value;
          tag = 3;
          return -1640531527 + (array3.xj.GetHashCode(comparer) + ((tag << 6) + (tag >> 2)));
        case 4:
          Boxed<T>.Array4Case array4 = (Boxed<T>.Array4Case) value;
          tag = 4;
          return -1640531527 + (array4.xk.GetHashCode(comparer) + ((tag << 6) + (tag >> 2)));
        default:
          Boxed<T>.Array5Case array5 = (Boxed<T>.Array5Case) value;
          tag = 5;
          return -1640531527 + (array5.xl.GetHashCode(comparer) + ((tag << 6) + (tag >> 2)));
      }
    }

    /// <summary>
    /// Both arguments must be non-null and share left's case, since right is cast to that case
    /// without a check; the caller's comparer decides equality of the contents.
    /// </summary>
    internal static bool EqualValuesWith<T>(Boxed<T> left, Boxed<T> right, IEqualityComparer comparer, Unit unit)
    {
      switch (left.Tag)
      {
        case 0:
          return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<T>(comparer, ((Boxed<T>.ScalarCase) left).xg, ((Boxed<T>.ScalarCase) right).xg);
        case 1:
          return ((Boxed<T>.Array1Case) left).xh.Equals((object)((Boxed<T>.Array1Case)right).xh, comparer);
        case 2:
          return ((Boxed<T>.Array2Case) left).xi.Equals((object)((Boxed<T>.Array2Case)right).xi, comparer);
        case 3:
          return ((Boxed<T>.Array3Case) left).xj.Equals((object)((Boxed<T>.Array3Case)right).xj, comparer);
        case 4:
          return ((Boxed<T>.Array4Case) left).xk.Equals((object)((Boxed<T>.Array4Case)right).xk, comparer);
        default:
          return ((Boxed<T>.Array5Case) left).xl.Equals((object)((Boxed<T>.Array5Case)right).xl, comparer);
      }
    }

    internal static bool EqualValues<T>(Boxed<T> left, Boxed<T> right, Unit unit)
    {
      // A null right or a different tag gives false before any cast, so unlike EqualValuesWith
      // this method returns false on a mismatched case instead of throwing. Contents are compared
      // with F# ER equality, under which NaN equals NaN.
      if (right != null && left.Tag == right.Tag)
      {
        switch (left.Tag)
        {
          case 0:
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<T>(((Boxed<T>.ScalarCase) left).xg, ((Boxed<T>.ScalarCase) right).xg);
          case 1:
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Array1<T>>(((Boxed<T>.Array1Case) left).xh, ((Boxed<T>.Array1Case)right).xh);
          case 2:
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Array2<T>>(((Boxed<T>.Array2Case) left).xi, ((Boxed<T>.Array2Case)right).xi);
          case 3:
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Array3<T>>(((Boxed<T>.Array3Case) left).xj, ((Boxed<T>.Array3Case)right).xj);
          case 4:
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Array4<T>>(((Boxed<T>.Array4Case) left).xk, ((Boxed<T>.Array4Case)right).xk);
          default:
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Array5<T>>(((Boxed<T>.Array5Case) left).xl, ((Boxed<T>.Array5Case)right).xl);
        }
      }
      else
        return false;
    }

    internal static Simulation<Expression> BuildIndexedSimulation<T>(T head, Signal2<T> source, FSharpList<T> tail, T key, int index, Unit unit)
    {
      // Wraps index as an int known value in a constant simulation, passes key and that simulation
      // to source.A, and simulates head over the remaining keys in tail against the signal that
      // source.A returns.
      Expression indexExpression = Expression.NewKnownValue(NumericValue.Wrap(Cell<int>.Create(Boxed<int>.Scalar(index))));
      return SimulationHelpers.CreateListSimulation<T>(head, tail, source.A(key, new Simulation<Expression>(new SimulationCatalog.ConstantResult(indexExpression))));
    }

    internal static Simulation<Expression> CreateArraySimulation(int count, Expression[] items)
    {
      // FromArray is called once, when this simulation is built; every run then returns the same
      // array expression.
      Expression array = ExpressionFactory.FromArray(count, items);
      return new Simulation<Expression>(new SimulationCatalog.ConstantRun(array));
    }

    internal static Simulation<Expression> CreateListSimulation<T>(T head, FSharpList<T> tail, Signal2<T> source)
    {
      return new Simulation<Expression>(new SimulationCatalog.ListSimulation<T>(head, tail, source));
    }

    internal static Simulation<Expression> CreateSimulationFromArray<T>(Signal2<T> source, T[] items, T head, Unit unit)
    {
      // Only converts items to an F# list, keeping their order, before handing them to
      // CreateListSimulation.
      return SimulationHelpers.CreateListSimulation<T>(head, ArrayModule.ToList<T>(items), source);
    }

          /// <summary>
          /// The keys reachable from the given ones through the source's expand rule (the keys that
          /// depend on them), added to the set; a key already in the set is not followed again.
          /// </summary>
          internal static FSharpSet<T> CreateListSimulation<T>(Signal2<T> source, FSharpList<T> keys, FSharpSet<T> acc)
          {
            foreach (T key in keys)
            {
              if (!acc.Contains(key))
              {
                // The key is added before its dependents are followed, so a cycle ends. For
                // example, if x expands to [y] and y expands to [x], then starting from [x] with
                // an empty set, x is added, y is added, and x is then found and skipped, giving
                // {x, y}. Recursion depth grows with the length of the dependency chain.
                acc = CreateListSimulation(source, SeqModule.ToList(source.ExpandRule.Invoke(key)), acc.Add(key));
              }
            }
            return acc;
          }

          /// <summary>
          /// The simulation of head with the index keys of tail running over their ranges: with no index
          /// left it is the simulation of head in the source; otherwise the first index key is read (its
          /// value is its range) and head is computed for each index of that range, giving an array.
          /// </summary>
          internal static Simulation<Expression> A<T>(T head, FSharpList<T> tail, Signal2<T> source, Unit unit)
          {
            if (tail.IsEmpty)
            {
              // With no index keys left, the result is just the source's simulation of head.
              return source.Item(head);
            }
            T index = tail.Head;
            // For example, tail [i, j] reads the range of i here and leaves [j] for each element,
            // so i forms the outer array and j forms the inner ones.
            return new Simulation<Expression>(new SimulationCatalog.FoldSimulation<T>(head, source, tail.Tail, index, source.Item(index)));
          }

          /// <summary>
          /// head computed for every index of the range that the index key has in this run, each with
          /// the index key bound to that index; the results form an array that starts at the lower
          /// bound of the range. An unknown range gives Empty.
          /// </summary>
          internal static Simulation<Expression> A<T>(T head, Signal2<T> source, FSharpList<T> tail, T index, Expression range)
          {
            // A range that is not yet known in this run gives Empty for the whole array instead of
            // an error.
            if (!(range is Expression.KnownValue known))
            {
              return new Simulation<Expression>(new SimulationCatalog.ConstantResult(Expression.Empty));
            }
            // A known value that is not a reference value cannot hold a range, so it is reported
            // as a definition error.
            if (!(known.Value is NumericValue.ReferenceValue reference))
            {
              throw new DefinitionError("Expected a range as the value of the index.");
            }
            // Bounds are inclusive: (3, 5) gives low 3, count 3 and indexes 3, 4, 5, while (5, 3)
            // gives count 0 and an empty array.
            Tuple<int, int> bounds = ArrayOps.GetScalar<Tuple<int, int>>(reference.Item.Value);
            int low = bounds.Item1;
            int count = Math.Max(0, bounds.Item2 - bounds.Item1 + 1);
            Simulation<Expression>[] items = new Simulation<Expression>[count];
            for (int i = 0; i < count; i++)
            {
              items[i] = new Simulation<Expression>(new SimulationCatalog.IndexedSimulation<T>(head, source, tail, index, low + i));
            }
            // OfArray turns the element simulations into one Simulation<Expression[]>;
            // ArrayStepSimulation then passes low and those results to FromArray.
            return new Simulation<Expression>(new SimulationCatalog.ArrayStepSimulation(low, SimulationModule.OfArray(items)));
          }
  }
}
