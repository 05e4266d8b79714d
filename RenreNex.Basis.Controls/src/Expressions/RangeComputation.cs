/*
 * Represents a range between two bound expressions. Derivative and Gradient each create a
 * RangeNode, through Create or CreateUnscaled, add its result unit to the calling unit's inputs
 * and return a reference to that result.
 */
using ModelGraph;
using Model;
using CodeDomAdapters;
using App.Expressions;

namespace Expressions {
  public class RangeComputation : ComputationFunction {
    private Expression first;
    private Expression second;

    public RangeComputation(Expression first, Expression second) {
      this.first = first; this.second = second;
    }
    
    public override Expression Derivative(DataUnit unit) {
      RangeNode u = RangeNode.Create(unit, this.first, this.second);
      unit.GetInputs().AddUnit(u.RangeResult());
      return new MapReference(u.RangeResult());
    }

    public override Expression Gradient(DataUnit unit) {
      RangeNode u = RangeNode.CreateUnscaled(unit, this.first, this.second);
      unit.GetInputs().AddUnit(u.RangeResult());
      return new MapReference(u.RangeResult());
    }
    
    public override string ToString() {
      return this.first + " .. " + this.second;
    }
    
    public override bool Equals(object obj) {
      if(obj is RangeComputation) {
        RangeComputation x = (RangeComputation)obj;
        return this.first.Equals(x.first) && this.second.Equals(x.second);
      }
      
      return base.Equals(obj);
    }
    
    /// <summary>
    /// XOR of both bound hashes gives equal ranges equal hashes; XOR ignores order, so a..b and
    /// b..a collide even though Equals compares the bounds in order.
    /// </summary>
    public override int GetHashCode() {
      return this.first.GetHashCode() ^ this.second.GetHashCode();
    }
  }
}
