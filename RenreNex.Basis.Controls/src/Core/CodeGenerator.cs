/*
 * Renders a single CodeDOM expression or statement as C# source text. Both methods follow the same
 * steps. They write through a tab-indented writer into a memory stream, flush it, and record the
 * written length. They then close the writer and read back exactly that many bytes from the
 * stream's internal buffer.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;
#nullable disable

namespace Core
{
	public class CodeGenerator
	{
		public static string GenerateExpression(CodeExpression expr)
		{
			var provider = new CSharpCodeProvider();
			var microsoftStream = new MemoryStream();
			TextWriter tw = new IndentedTextWriter(new StreamWriter(microsoftStream), "\t");
			provider.GenerateCodeFromExpression(expr, tw, new CodeGeneratorOptions());
			tw.Flush();
			// Length is read before Close because closing the writer also closes the stream, and
			// Length cannot be read from a closed stream.
			int count = (int)microsoftStream.Length;
			tw.Close();
			// GetBuffer can still be called after the stream is closed, but the buffer may be
			// longer than the data written. The count limits the read to the bytes actually
			// written.
			microsoftStream = new MemoryStream(microsoftStream.GetBuffer(), 0, count);
			StreamReader reader = new StreamReader(microsoftStream);
			string generatedText = reader.ReadToEnd();
			reader.Close();
			return generatedText;
		}

		public static string GenerateStatement(CodeStatement stmt)
		{
			var provider = new CSharpCodeProvider();
			var microsoftStream = new MemoryStream();
			TextWriter tw = new IndentedTextWriter(new StreamWriter(microsoftStream), "\t");
			provider.GenerateCodeFromStatement(stmt, tw, new CodeGeneratorOptions());
			tw.Flush();
			int count = (int)microsoftStream.Length;
			tw.Close();
			microsoftStream = new MemoryStream(microsoftStream.GetBuffer(), 0, count);
			StreamReader reader = new StreamReader(microsoftStream);
			string generatedText = reader.ReadToEnd();
			reader.Close();
			return generatedText;
		}
	}
}
