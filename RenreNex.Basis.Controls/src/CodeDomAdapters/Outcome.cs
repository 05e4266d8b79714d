/*
 * A Qualifier with three named Marked instances, None, Error and Stop. The private constructor
 * allows no others, and ToString returns the name.
 */
using ModelGraph;
using System;

namespace CodeDomAdapters
{
  public class Outcome : Qualifier
  {
	  public static readonly Outcome None = new Outcome("None");
	  public static readonly Outcome Error = new Outcome("Error");
	  public static readonly Outcome Stop = new Outcome("Stop");

	  private string name;

	  private Outcome(String name) : base(QualifierFlags.Marked)
	  {
		  this.name = name;
	  }

	  public override String ToString()
	  {
		  return name;
	  }
  }
}
