/*
 * Combines two tagged NumericValue operands into a new NumericValue by switching on each operand's
 * Tag. Lift2Float applies a curried double function to two operands whose tags are 1, 3 or 4, and
 * wraps the lifted result. Sift merges two values according to the right operand's tag. Depending
 * on that tag, it returns or re-wraps the left one, converts it to int or double, or hands both
 * sides to a combine helper for tables, mappings and states. Both methods throw NumericException
 * when a pairing of tags has no case.
 */
namespace QualetoInterop
{
  public static partial class Arithmetic
  {
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    [global::Microsoft.FSharp.Core.CompilationSourceName("lift2Float")]
    public static NumericValue Lift2Float(global::Microsoft.FSharp.Core.FSharpFunc<double, global::Microsoft.FSharp.Core.FSharpFunc<double, double>> func, NumericValue left, NumericValue right)
    {
      // Tags 1 and 3 are read through ExpectDouble, while tag 4 already holds a Cell<double>, so
      // its Item is passed as is. Any other tag on either side falls through to the exception
      // after the switch.
      switch (left.Tag)
      {
        case 1:
        case 3:
        {
          switch (right.Tag)
          {
            case 1:
            case 3:
            {
              return NumericValue.Wrap(ClosureFactory.LiftBinary<double, double, double>(func, ExpectDouble(left), ExpectDouble(right)));
            }
            case 4:
            {
              Cell<double> rightCell = ((NumericValue.DoubleValue)right).Item;
              return NumericValue.Wrap(ClosureFactory.LiftBinary<double, double, double>(func, ExpectDouble(left), rightCell));
            }
          }
          // Reached when the right tag is not 1, 3 or 4; the break leads to the throw below
          // instead of returning.
          break;
        }
        case 4:
        {
          NumericValue.DoubleValue leftDouble = (NumericValue.DoubleValue)left;
          switch (right.Tag)
          {
            case 1:
            case 3:
            {
              return NumericValue.Wrap(ClosureFactory.LiftBinary<double, double, double>(func, leftDouble.Item, ExpectDouble(right)));
            }
            case 4:
            {
              NumericValue.DoubleValue rightDouble = (NumericValue.DoubleValue)right;
              return NumericValue.Wrap(ClosureFactory.LiftBinary<double, double, double>(func, leftDouble.Item, rightDouble.Item));
            }
          }
          break;
        }
      }
      throw new NumericException("Expected numeric operands.");
    }

    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    [global::Microsoft.FSharp.Core.CompilationSourceName("sift")]
    public static NumericValue Sift(NumericValue left, NumericValue right)
    {
      // The right operand's tag picks the rule, and the left one must either match it or be
      // convertible to it. For example, left tag 3 with right tag 4 yields the left value as a
      // double via ExpectDouble.
      switch (right.Tag)
      {
        // No conversion exists for these tags, so the left value is returned unchanged only when
        // both tags are equal.
        case 0:
        case 2:
        case 5:
        case 6:
        case 7:
        case 8:
        {
          if (left.Tag == right.Tag)
          {
            return left;
          }
          break;
        }
        case 1:
        {
          switch (left.Tag)
          {
            case 1:
            {
              return left;
            }
            case 3:
            {
              return NumericValue.Wrap(ExpectInt(left));
            }
            case 4:
            {
              return NumericValue.Wrap(ExpectDouble(left));
            }
          }
          break;
        }
        case 3:
        {
          NumericValue.IntValue rightInt = (NumericValue.IntValue)right;
          // When the right int is a constant cell (cell Tag 0) whose Item also has Tag 0, the left
          // value is returned untouched before any conversion is tried. This happens whatever the
          // left tag is.
          if (rightInt.Item.Tag == 0)
          {
            Cell<int>.ConstantCase constant = (Cell<int>.ConstantCase)rightInt.Item;
            if (constant.Item.Tag == 0)
            {
              return left;
            }
          }
          // Otherwise left tags 1 and 3 become ints, tag 4 a double, and tag 12 is read through
          // ExpectBlockSource.
          switch (left.Tag)
          {
            case 1:
            case 3:
            {
              return NumericValue.Wrap(ExpectInt(left));
            }
            case 4:
            {
              return NumericValue.Wrap(ExpectDouble(left));
            }
            case 12:
            {
              return NumericValue.Wrap(ExpectBlockSource(left));
            }
          }
          break;
        }
        case 4:
        {
          switch (left.Tag)
          {
            case 1:
            case 3:
            case 4:
            {
              return NumericValue.Wrap(ExpectDouble(left));
            }
          }
          break;
        }
        case 9:
        {
          // Tables, and below them mappings (17) and states (18), are merged by helpers that
          // receive both sides.
          if (left.Tag == 9)
          {
            return NumericValue.Wrap(LookupTableOps.Combine(ExpectTable(left), ExpectTable(right)));
          }
          break;
        }
        case 10:
        {
          // For tags 10 to 16 the left value is kept. The right value only goes through its Expect
          // call, whose result is discarded.
          if (left.Tag == 10)
          {
            FloatConverter converter = ExpectConverter(left);
            ExpectConverter(right);
            return NumericValue.Wrap(converter);
          }
          break;
        }
        case 11:
        {
          if (left.Tag == 11)
          {
            BlockNode block = ExpectBlock(left);
            ExpectBlock(right);
            return NumericValue.Wrap(block);
          }
          break;
        }
        case 12:
        {
          if (left.Tag == 12)
          {
            ProcessRef process = ExpectProcess(left);
            ExpectProcess(right);
            return NumericValue.Wrap(process);
          }
          break;
        }
        case 13:
        {
          if (left.Tag == 13)
          {
            BlockSourceNode source = ExpectBlockSource(left);
            ExpectBlockSource(right);
            return NumericValue.Wrap(source);
          }
          break;
        }
        case 14:
        {
          if (left.Tag == 14)
          {
            Dial dial = ExpectDial(left);
            ExpectDial(right);
            return NumericValue.Wrap(dial);
          }
          break;
        }
        case 15:
        {
          if (left.Tag == 15)
          {
            Matrix matrix = ExpectMatrix(left);
            ExpectMatrix(right);
            return NumericValue.Wrap(matrix);
          }
          break;
        }
        case 16:
        {
          if (left.Tag == 16)
          {
            AwaitSignal signal = ExpectSignal(left);
            ExpectSignal(right);
            return NumericValue.Wrap(signal);
          }
          break;
        }
        case 17:
        {
          if (left.Tag == 17)
          {
            return NumericValue.Wrap(Mapper.CombineActions(ExpectMapping(left), ExpectMapping(right)));
          }
          break;
        }
        case 18:
        {
          if (left.Tag == 18)
          {
            return NumericValue.Wrap(ModelFactory.CombineStates(ExpectStates(left), ExpectStates(right)));
          }
          break;
        }
      }
      // Every pairing that broke out of the switch ends here, including equal tags that have no
      // case, such as 19.
      throw new NumericException("Cannot combine values of different types.");
    }
  }
}
