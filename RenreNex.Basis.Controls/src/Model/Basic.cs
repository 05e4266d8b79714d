using System;
using System.CodeDom;
using Microsoft.FSharp.Collections;

namespace Model
{
	/// <summary>
	/// Converts the expressions to the basic types.
	/// </summary>
	public class ConvertHelper
	{
		public static CodeExpression ToDouble(CodeExpression expr)
		{
			// This builds a call in the generated code; no conversion happens while generating.
			return new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(Convert)), "ToDouble", expr);
		}

		public static CodeExpression ToInt32(CodeExpression expr)
		{
			return new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(Convert)), "ToInt32", expr);
		}

		public static CodeExpression ToBoolean(CodeExpression expr)
		{
			return new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(Convert)), "ToBoolean", expr);
		}
	}

	/// <summary>
	/// Looks up the values in the map argument and converts them to the basic types.
	/// </summary>
	public class MapLookupConverter
	{
		/// <summary>
		/// The generated method must take a parameter with exactly this name, whose Value holds the
		/// map.
		/// </summary>
		private const string ArgumentName = "that";

		public static CodeExpression ToDouble(string key)
		{
			CodeExpression value = LookupValue(key);
			return new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(Convert)), "ToDouble", value);
		}

		public static CodeExpression ToInt32(string key)
		{
			CodeExpression value = LookupValue(key);
			return new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(Convert)), "ToInt32", value);
		}

		public static CodeExpression ToBoolean(string key)
		{
			CodeExpression value = LookupValue(key);
			return new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(Convert)), "ToBoolean", value);
		}

		// find the value by its key in the map passed as the argument
		private static CodeExpression LookupValue(string key)
		{
			CodeTypeReferenceExpression mapModule = new CodeTypeReferenceExpression(typeof(MapModule));
			CodeExpression map = new CodePropertyReferenceExpression(new CodeArgumentReferenceExpression(ArgumentName), "Value");
			CodeExpression keyExpr = new CodePrimitiveExpression(key);
			// MapModule.Find throws KeyNotFoundException at run time when the key is missing. The
			// type arguments are written into the method name string, so the map must be keyed by
			// string with object values.
			return new CodeMethodInvokeExpression(mapModule, "Find<string, object>", keyExpr, map);
		}
	}
}
