/*
 * Declares an empty series type whose members all come from ChangeNotifier.
 */
using Abstractions;

namespace App.Graphing
{
	public class DefaultChartSeries : ChangeNotifier
	{
	}
}
