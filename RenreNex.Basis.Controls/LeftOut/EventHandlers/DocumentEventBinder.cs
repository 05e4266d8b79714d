/*
 * Wraps small actions as F# function objects so they can be applied to components that implement
 * IDocument, IForm, ITextDocument or IControl. Each match handler takes a Component, tests its
 * type, and runs its wrapped action only on a match, returning true. It returns false otherwise,
 * so a caller walking a set of components can tell which ones were handled. Each action captures
 * one source object in its field A in the constructor and, when invoked, hands one member of that
 * object to a setter on the target. Several form actions also raise the target's events and
 * reposition it in a fixed order.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Linq;
using A;
using Nodes;
using App.Xml;

namespace EventHandlers
{
	internal static partial class DocumentEventBinder
	{
		[Serializable]
		internal sealed partial class DocumentMatchHandler : FSharpFunc<Component, bool>
		{
			[DebuggerNonUserCode]
			internal DocumentMatchHandler(FSharpFunc<IDocument, Unit> aj)
			{
				A = aj;
			}

			/// <summary>
			/// Returns true only when the component implements IDocument and the wrapped action has
			/// run; any other component, including null, gets false and the action is never called.
			/// </summary>
			public override bool Invoke(Component aj)
			{
				if (aj is IDocument al)
				{
					IDocument ak = al;
					A.Invoke(ak);
					return true;
				}
				return false;
			}
		}

		[Serializable]
		internal sealed partial class DocumentUpdateAction : FSharpFunc<IDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal DocumentUpdateAction(IDocumentInfo aj)
			{
				A = aj;
			}

			/// <summary>
			/// Passes the captured object's xp to the document's A; returning null is how a Unit
			/// result is written in C#, since F# unit is represented as null.
			/// </summary>
			public override Unit Invoke(IDocument aj)
			{
				aj.A(A.xp);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class DocumentTitleAction : FSharpFunc<IDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal DocumentTitleAction(ISelection aj)
			{
				A = aj;
			}

			/// <summary>
			/// Same shape as the update action, but reads xt from the captured ISelection.
			/// </summary>
			public override Unit Invoke(IDocument aj)
			{
				aj.A(A.xt);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class DocumentSizeAction : FSharpFunc<IDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal DocumentSizeAction(ISelection aj)
			{
				A = aj;
			}

			/// <summary>
			/// Differs from the title action only in reading xs instead of xt from the same kind of
			/// ISelection.
			/// </summary>
			public override Unit Invoke(IDocument aj)
			{
				aj.A(A.xs);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class FormMatchHandler : FSharpFunc<Component, bool>
		{
			[DebuggerNonUserCode]
			internal FormMatchHandler(FSharpFunc<IForm, Unit> aj)
			{
				A = aj;
			}

			/// <summary>
			/// Gate for form actions: the wrapped action runs, and true is returned, only when the
			/// component implements IForm.
			/// </summary>
			public override bool Invoke(Component aj)
			{
				if (aj is IForm al)
				{
					IForm ak = al;
					A.Invoke(ak);
					return true;
				}
				return false;
			}
		}

		[Serializable]
		internal sealed partial class FormMatcher : FSharpFunc<Component, bool>
		{
			[DebuggerNonUserCode]
			internal FormMatcher()
			{
			}

			/// <summary>
			/// Type test only, with no action attached: true exactly when the component implements
			/// IForm.
			/// </summary>
			public override bool Invoke(Component aj)
			{
				if (aj is IForm ak)
				{
					return true;
				}
				return false;
			}

			/// <summary>
			/// One stateless instance is created when the type is initialised and kept in A, so
			/// callers can share it instead of allocating a new matcher.
			/// </summary>
			static FormMatcher()
			{
				A = new FormMatcher();
			}
		}

		[Serializable]
		internal sealed partial class FormUpdateAction : FSharpFunc<IForm, Unit>
		{
			[DebuggerNonUserCode]
			internal FormUpdateAction(IFormInfo aj)
			{
				A = aj;
			}

			public override Unit Invoke(IForm aj)
			{
				aj.a(A.yf);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class FormLayoutAction : FSharpFunc<IForm, Unit>
		{
			[DebuggerNonUserCode]
			internal FormLayoutAction(IFormLayout aj)
			{
				A = aj;
			}

			/// <summary>
			/// Applies yj from the captured layout; the refresh action below applies yi from the
			/// same kind of object.
			/// </summary>
			public override Unit Invoke(IForm aj)
			{
				aj.a(A.yj);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class FormRefreshAction : FSharpFunc<IForm, Unit>
		{
			[DebuggerNonUserCode]
			internal FormRefreshAction(IFormLayout aj)
			{
				A = aj;
			}

			public override Unit Invoke(IForm aj)
			{
				aj.a(A.yi);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class FormResizeAction : FSharpFunc<IForm, Unit>
		{
			[DebuggerNonUserCode]
			internal FormResizeAction(IFormEvents aj)
			{
				A = aj;
			}

			/// <summary>
			/// The order matters: aM and aN fire first, then the current aC value is read, and only
			/// then is B called twice.
			/// </summary>
			public override Unit Invoke(IForm aj)
			{
				// One empty EventArgs instance is shared by both Trigger calls.
				EventArgs empty = EventArgs.Empty;
				aj.aM().Trigger(aj, empty);
				aj.aN().Trigger(aj, empty);
				// Read before either B call, so the new E keeps the values from before this
				// action.
				E position = aj.aC();
				// For example, with A.ym holding fv=10 and fw=20 and the current aC giving fz=300
				// and ga=400, B first receives E(10, 20, 300, 400).
				aj.B(new E(A.ym.fv, A.ym.fw, position.fz, position.ga));
				// The second call then applies A.ym as a whole, so its own fz and ga take effect
				// only after the intermediate value.
				aj.B(A.ym);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class FormShowAction : FSharpFunc<IForm, Unit>
		{
			[DebuggerNonUserCode]
			internal FormShowAction(IFormStyle aj)
			{
				A = aj;
			}

			/// <summary>
			/// Requires a target that implements both IForm and IDocument; the cast throws
			/// InvalidCastException otherwise. It applies yp with b, fires an and then am, calls aE
			/// on the document, and finishes with wv.BC().
			/// </summary>
			public override Unit Invoke(IForm aj)
			{
				EventArgs empty = EventArgs.Empty;
				aj.b(A.yp);
				aj.an().Trigger(aj, empty);
				aj.am().Trigger(aj, empty);
				((IDocument)aj).aE();
				// Runs last, after the events and aE have been raised.
				aj.wv.BC();
				return null;
			}
		}

		[Serializable]
		internal sealed partial class FormHideAction : FSharpFunc<IForm, Unit>
		{
			[DebuggerNonUserCode]
			internal FormHideAction(IFormView aj)
			{
				A = aj;
			}

			/// <summary>
			/// Same sequence as the resize action, with A.ys as the source of both the intermediate
			/// E and the final value passed to B.
			/// </summary>
			public override Unit Invoke(IForm aj)
			{
				EventArgs empty = EventArgs.Empty;
				aj.aM().Trigger(aj, empty);
				aj.aN().Trigger(aj, empty);
				E position = aj.aC();
				aj.B(new E(A.ys.fv, A.ys.fw, position.fz, position.ga));
				aj.B(A.ys);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class FormHideRefreshAction : FSharpFunc<IForm, Unit>
		{
			[DebuggerNonUserCode]
			internal FormHideRefreshAction(IFormView aj)
			{
				A = aj;
			}

			/// <summary>
			/// Same steps as the show action, but applies A.ys; the target must also implement
			/// IDocument.
			/// </summary>
			public override Unit Invoke(IForm aj)
			{
				EventArgs empty = EventArgs.Empty;
				aj.b(A.ys);
				aj.an().Trigger(aj, empty);
				aj.am().Trigger(aj, empty);
				((IDocument)aj).aE();
				aj.wv.BC();
				return null;
			}
		}

		[Serializable]
		internal sealed partial class FormPrintAction : FSharpFunc<IForm, Unit>
		{
			[DebuggerNonUserCode]
			internal FormPrintAction(IFormPrinter aj)
			{
				A = aj;
			}

			/// <summary>
			/// Same steps as the show action with A.yt; the resize-bounds action below uses the
			/// same yt for the repositioning sequence instead.
			/// </summary>
			public override Unit Invoke(IForm aj)
			{
				EventArgs empty = EventArgs.Empty;
				aj.b(A.yt);
				aj.an().Trigger(aj, empty);
				aj.am().Trigger(aj, empty);
				((IDocument)aj).aE();
				aj.wv.BC();
				return null;
			}
		}

		[Serializable]
		internal sealed partial class FormResizeBoundsAction : FSharpFunc<IForm, Unit>
		{
			[DebuggerNonUserCode]
			internal FormResizeBoundsAction(IFormPrinter aj)
			{
				A = aj;
			}

			/// <summary>
			/// Mirrors the resize action with A.yt: for A.yt with fv=5 and fw=6 and a current aC of
			/// fz=70 and ga=80, B first gets E(5, 6, 70, 80), then A.yt itself.
			/// </summary>
			public override Unit Invoke(IForm aj)
			{
				EventArgs empty = EventArgs.Empty;
				aj.aM().Trigger(aj, empty);
				aj.aN().Trigger(aj, empty);
				E position = aj.aC();
				aj.B(new E(A.yt.fv, A.yt.fw, position.fz, position.ga));
				aj.B(A.yt);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class TextMatchHandler : FSharpFunc<Component, bool>
		{
			[DebuggerNonUserCode]
			internal TextMatchHandler(FSharpFunc<ITextDocument, Unit> aj)
			{
				A = aj;
			}

			/// <summary>
			/// Returns true after running the action only for ITextDocument components; false
			/// leaves the component untouched.
			/// </summary>
			public override bool Invoke(Component aj)
			{
				if (aj is ITextDocument al)
				{
					ITextDocument ak = al;
					A.Invoke(ak);
					return true;
				}
				return false;
			}
		}

		[Serializable]
		internal sealed partial class TextBodyAction : FSharpFunc<ITextDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal TextBodyAction(ITextLayout aj)
			{
				A = aj;
			}

			/// <summary>
			/// Each text action below forwards a single member of its captured object to the
			/// target's A, except where noted.
			/// </summary>
			public override Unit Invoke(ITextDocument aj)
			{
				aj.A(A.zm);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class TextSpanAction : FSharpFunc<ITextDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal TextSpanAction(k aj)
			{
				A = aj;
			}

			public override Unit Invoke(ITextDocument aj)
			{
				aj.A(A.zp);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class TextRangeAction : FSharpFunc<ITextDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal TextRangeAction(ITextRange aj)
			{
				A = aj;
			}

			public override Unit Invoke(ITextDocument aj)
			{
				aj.A(A.zs);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class TextCursorAction : FSharpFunc<ITextDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal TextCursorAction(ITextCursor aj)
			{
				A = aj;
			}

			public override Unit Invoke(ITextDocument aj)
			{
				aj.A(A.zv);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class TextSelectAction : FSharpFunc<ITextDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal TextSelectAction(XmlRecord aj)
			{
				A = aj;
			}

			/// <summary>
			/// Unlike its neighbours, this calls the lowercase a on the target, passing zy from the
			/// captured XmlRecord.
			/// </summary>
			public override Unit Invoke(ITextDocument aj)
			{
				aj.a(A.zy);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class TextStyleAction : FSharpFunc<ITextDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal TextStyleAction(ITextStyle aj)
			{
				A = aj;
			}

			public override Unit Invoke(ITextDocument aj)
			{
				aj.A(A.aac);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class TextFormatAction : FSharpFunc<ITextDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal TextFormatAction(ITextStyle aj)
			{
				A = aj;
			}

			public override Unit Invoke(ITextDocument aj)
			{
				aj.A(A.aab);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class TextContentAction : FSharpFunc<ITextDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal TextContentAction(ITextContent aj)
			{
				A = aj;
			}

			public override Unit Invoke(ITextDocument aj)
			{
				aj.A(A.aae);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class TextContentSpanAction : FSharpFunc<ITextDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal TextContentSpanAction(ITextContent aj)
			{
				A = aj;
			}

			public override Unit Invoke(ITextDocument aj)
			{
				// Shares its source type with the content action above but forwards aad instead of
				// aae.
				aj.A(A.aad);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class TextLayoutAction : FSharpFunc<ITextDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal TextLayoutAction(ITextSpan aj)
			{
				A = aj;
			}

			public override Unit Invoke(ITextDocument aj)
			{
				aj.A(A.aag);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class TextLayoutSpanAction : FSharpFunc<ITextDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal TextLayoutSpanAction(ITextSpan aj)
			{
				A = aj;
			}

			public override Unit Invoke(ITextDocument aj)
			{
				aj.A(A.aaf);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class TextBodyLayoutAction : FSharpFunc<ITextDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal TextBodyLayoutAction(ITextBody aj)
			{
				A = aj;
			}

			public override Unit Invoke(ITextDocument aj)
			{
				aj.A(A.aai);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class TextBodySpanAction : FSharpFunc<ITextDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal TextBodySpanAction(ITextBody aj)
			{
				A = aj;
			}

			public override Unit Invoke(ITextDocument aj)
			{
				aj.A(A.aah);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class TextSelectionAction : FSharpFunc<ITextDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal TextSelectionAction(DocumentView aj)
			{
				A = aj;
			}

			/// <summary>
			/// Also uses the lowercase a, passing aak from the captured DocumentView; the range
			/// action below passes aaj from the same kind of view.
			/// </summary>
			public override Unit Invoke(ITextDocument aj)
			{
				aj.a(A.aak);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class TextSelectionRangeAction : FSharpFunc<ITextDocument, Unit>
		{
			[DebuggerNonUserCode]
			internal TextSelectionRangeAction(DocumentView aj)
			{
				A = aj;
			}

			public override Unit Invoke(ITextDocument aj)
			{
				aj.a(A.aaj);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class ControlMatchHandler : FSharpFunc<Component, bool>
		{
			[DebuggerNonUserCode]
			internal ControlMatchHandler(FSharpFunc<IControl, Unit> aj)
			{
				A = aj;
			}

			/// <summary>
			/// Runs the action and returns true only for components implementing IControl.
			/// </summary>
			public override bool Invoke(Component aj)
			{
				if (aj is IControl bl)
				{
					IControl bk = bl;
					A.Invoke(bk);
					return true;
				}
				return false;
			}
		}

		[Serializable]
		internal sealed partial class ControlStyleAction : FSharpFunc<IControl, Unit>
		{
			[DebuggerNonUserCode]
			internal ControlStyleAction(IControlStyle aj)
			{
				A = aj;
			}

			/// <summary>
			/// Control actions call C on the target with one member of the captured object: abg
			/// here, and abk or abj of an IControlLayout in the two below.
			/// </summary>
			public override Unit Invoke(IControl aj)
			{
				aj.C(A.abg);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class ControlLayoutAction : FSharpFunc<IControl, Unit>
		{
			[DebuggerNonUserCode]
			internal ControlLayoutAction(IControlLayout aj)
			{
				A = aj;
			}

			public override Unit Invoke(IControl aj)
			{
				aj.C(A.abk);
				return null;
			}
		}

		[Serializable]
		internal sealed partial class ControlLayoutRefreshAction : FSharpFunc<IControl, Unit>
		{
			[DebuggerNonUserCode]
			internal ControlLayoutRefreshAction(IControlLayout aj)
			{
				A = aj;
			}

			public override Unit Invoke(IControl aj)
			{
				aj.C(A.abj);
				return null;
			}
		}
	}
}
