/*
 * Renders a domain's data units as text. EnumerateUnits lazily yields the units of every component
 * in three status groups of the started view, in the order Value1, Value2, Value4. GetChildUnits
 * yields one unit's visible neighbours. The Format helpers build bracketed lists, quoted names and
 * brace-delimited option records, with no shared state between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Core;
using App.Expressions;
using Core;

namespace ModelGraph
{
	using Domain = App.Expressions.Domain;
	public class ResultFormatter
	{
		/// <summary>
		/// Each group asks GetStartedView again. Cursors and enumerators are disposed only if they
		/// implement IDisposable, and only when the caller finishes or abandons the iteration,
		/// because this is an iterator.
		/// </summary>
		private static IEnumerable<DataUnit> EnumerateUnits(Domain domain)
		{
			ICursor firstComponents = domain.GetStartedView().GetComponent(Status.Value1).GetCursor();

			using (firstComponents as IDisposable)
			{
				while (firstComponents.MoveNext())
				{
					ComponentBase component = firstComponents.NextNode();
					ITermEnumerator units = component.Owner().GetTermEnumerator();

					using (units as IDisposable)
					{
						while (units.MoveNext())
						{
							yield return units.Current();
						}
					}
				}
			}

			ICursor secondComponents = domain.GetStartedView().GetComponent(Status.Value2).GetCursor();

			using (secondComponents as IDisposable)
			{
				while (secondComponents.MoveNext())
				{
					ComponentBase component = secondComponents.NextNode();
					ITermEnumerator units = component.Owner().GetTermEnumerator();

					using (units as IDisposable)
					{
						while (units.MoveNext())
						{
							yield return units.Current();
						}
					}
				}
			}

			ICursor thirdComponents = domain.GetStartedView().GetComponent(Status.Value4).GetCursor();

			using (thirdComponents as IDisposable)
			{
				while (thirdComponents.MoveNext())
				{
					ComponentBase component = thirdComponents.NextNode();
					ITermEnumerator units = component.Owner().GetTermEnumerator();

					using (units as IDisposable)
					{
						while (units.MoveNext())
						{
							yield return units.Current();
						}
					}
				}
			}
		}

		private static IEnumerable<DataUnit> GetChildUnits(DataUnit unit)
		{
			// The parent comes first, and only when it exists and its context is not collapsed.
			if (unit.GetParent() != null && !unit.GetParent().GetContext().IsCollapsed())
			{
				yield return unit.GetParent();
			}

			ITermEnumerator children = unit.GetChildren().GetTermEnumerator();

			using (children as IDisposable)
			{
				while (children.MoveNext())
				{
					var child = children.Current();

					if (!child.GetContext().IsCollapsed())
					{
						yield return child;
					}
				}
			}

			ITermEnumerator outputs = unit.GetOutputs().GetTermEnumerator();

			using (outputs as IDisposable)
			{
				while (outputs.MoveNext())
				{
					var output = outputs.Current();

					// An output is kept only if its owner is the unit's owner or a descendant of
					// it, and it is not collapsed. Outputs under unrelated owners are dropped.
					if ((output.GetContext().GetOwner() == unit.GetContext().GetOwner() || output.GetContext().GetOwner().HasAncestor(unit.GetContext().GetOwner())) &&
					    !output.GetContext().IsCollapsed())
					{
						yield return output;
					}
				}
			}
		}

		/// <summary>
		/// Gives None when the unit is not init-owned, so GetInitUnit is called only on init-owned
		/// units.
		/// </summary>
		private static FSharpOption<DataUnit> TryGetInitUnit(DataUnit unit)
		{
			return unit.IsInitOwned()
				? FSharpOption<DataUnit>.Some(unit.GetInitUnit())
				: FSharpOption<DataUnit>.None;
		}

		private static FSharpOption<DataUnit> TryGetParent(DataUnit unit)
		{
			return unit.GetParent() != null
				? FSharpOption<DataUnit>.Some(unit.GetParent())
				: FSharpOption<DataUnit>.None;
		}

		public static string GetKey(DataUnit unit)
		{
			return unit.Label();
		}

		public static string FormatList(IEnumerable<string> items)
		{
			var builder = new StringBuilder();
			builder.Append("[");
			var started = false;

			foreach (string item in items)
			{
				// The started flag puts ", " before every item but the first, so "a","b" gives
				// "[a, b]" and empty input gives "[]".
				if (!started) 
				{
					started = true;
				}
				else
				{
					builder.Append(", ");
				}

				builder.Append(item);
			}

			builder.Append("]");
			return builder.ToString();
		}
		
		public static string FormatList(IEnumerable<double> values)
		{
			// The invariant culture keeps the decimal point fixed, so 1.5 and 2 give "[1.5, 2]" on
			// any locale.
			return FormatList(values.Select(value => Convert.ToString(value, NumberFormatInfo.InvariantInfo)));
		}

		public static string FormatValue(DataUnit unit)
		{
			return unit.GetId().ToString();
		}

		private static string FormatOption(FSharpOption<DataUnit> option)
		{
			if (FSharpOption<DataUnit>.get_IsSome(option))
			{
				// The doubled braces are literal braces, so Some of a unit with id 7 gives "{ $:1,
				// $0:7 }".
				return string.Format("{{ $:1, $0:{0} }}", option.Value.GetId().ToString());
			}

			return "{ $:0 }";
		}

		private static string FormatName(DataUnit unit)
		{
			return string.Format("\"{0}\"", unit.Name);
		}

		private static string FormatResultId(DataUnit unit)
		{
			// A description x yields ResultIdModule.CustomResultId({ $:1, $0:"x" }).
			return string.Format("ResultIdModule.CustomResultId({{ $:1, $0:\"{0}\" }})", unit.Describe());
		}
	}
}
