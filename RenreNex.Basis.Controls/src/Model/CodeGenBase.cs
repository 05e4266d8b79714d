using System.CodeDom;
using System.Diagnostics;

namespace Model
{
	/// <summary>
	/// The base class for the code builders.
	/// </summary>
	public class CodeGenBase
	{
		/// <summary>
		/// Add the specified comment to the type member in debug builds.
		/// </summary>
		[Conditional("DEBUG")]
		protected static void AddCommentToMember(CodeTypeMember member, string comment)
		{
			// Because of the Conditional attribute, calls to this method are removed in non-DEBUG
			// builds, so generated members carry no comments there and the comment argument is not
			// even evaluated.
			member.Comments.Add(new CodeCommentStatement(comment));
		}

		/// <summary>
		/// Add the specified comment to the field in debug builds.
		/// </summary>
		[Conditional("DEBUG")]
		protected static void AddCommentToField(CodeMemberField field, string comment)
		{
			// Same rule as for members: in non-DEBUG builds the call disappears entirely, so
			// nothing may depend on the field having comments.
			field.Comments.Add(new CodeCommentStatement(comment));
		}
	}
}
