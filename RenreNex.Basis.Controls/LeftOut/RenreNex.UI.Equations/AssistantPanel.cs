/*
 * Builds a panel that stacks a localized caption above a LexemeEditor preloaded with a fixed list
 * of Lexemes members. The editor is handed out through LexemePicker so other code can read or
 * change its contents. All setup happens in the constructor, and the panel keeps no state beyond
 * that one editor reference.
 */
using System.Collections;
using System.Resources;

using Avalonia.Controls;
using Avalonia.Layout;

using App;

namespace RenreNex.UI.Equations
{
	/// <summary>
	/// Helps constructing the equations.
	/// </summary>
	public class AssistantPanel: UserControl
	{
		/// <summary>
		/// Loaded from the resources tied to AssistantPanel when the type is first used, so every
		/// instance shares the same caption. GetString returns null when the resource set has no
		/// entry of this name, and the label then shows nothing.
		/// </summary>
		private static string constructText = 
			new ResourceManager(typeof(AssistantPanel)).GetString("constructText");

		/// <summary>
		/// Created in the constructor and never reassigned, so LexemePicker returns the same
		/// instance for the panel's whole lifetime.
		/// </summary>
		private LexemeEditor lexemePicker;

		/// <summary>
		/// Constructor.
		/// </summary>
		public AssistantPanel()
		{
			Label label = new Label();
			label.Content = constructText;
			// The editor is stretched both ways so it fills the space the enclosing StackPanel
			// gives it.
			lexemePicker = new LexemeEditor();
			lexemePicker.HorizontalAlignment = HorizontalAlignment.Stretch;
			lexemePicker.VerticalAlignment = VerticalAlignment.Stretch;
			// Fills the editor through the collection that GetLexemes returns, passing the whole
			// array in a single AddRange call in the order written here. This array is the only
			// place in the panel where the preloaded set is defined, so adding or removing an
			// entry means editing this list.
			lexemePicker.GetLexemes().AddRange((ICollection) new Lexeme[] {
				Lexemes.Bm, Lexemes.BN, Lexemes.Bn, Lexemes.BV, Lexemes.T, Lexemes.aC, Lexemes.ab, Lexemes.ac,
				Lexemes.aD, Lexemes.ak, Lexemes.ao, Lexemes.BI, Lexemes.Bi, Lexemes.BJ, Lexemes.Bj, Lexemes.aa,
				Lexemes.aE, Lexemes.af, Lexemes.BF, Lexemes.Bf, Lexemes.BG, Lexemes.Bg, Lexemes.BH, Lexemes.Bh,
				Lexemes.aZ, Lexemes.az, Lexemes.Bu, Lexemes.q, Lexemes.aK, Lexemes.aO, Lexemes.aG, Lexemes.aj,
				Lexemes.an, Lexemes.z, Lexemes.BB, Lexemes.aV, Lexemes.av, Lexemes.ay, Lexemes.S, Lexemes.BA,
				Lexemes.U, Lexemes.Ba, Lexemes.BL, Lexemes.aT, Lexemes.at, Lexemes.ag, Lexemes.aH, Lexemes.aU,
				Lexemes.au, Lexemes.s, Lexemes.aJ, Lexemes.aN, Lexemes.Bl, Lexemes.BM, Lexemes.w, Lexemes.aw,
				Lexemes.Y, Lexemes.aY, Lexemes.W, Lexemes.aW, Lexemes.v, Lexemes.BK, Lexemes.Bk, Lexemes.y,
				Lexemes.aL, Lexemes.aP, Lexemes.V, Lexemes.x, Lexemes.ax, Lexemes.aq, Lexemes.aR, Lexemes.ar,
				Lexemes.ah, Lexemes.aI, Lexemes.aM, Lexemes.al, Lexemes.u, Lexemes.r, Lexemes.R, Lexemes.aA,
				Lexemes.ad, Lexemes.aF, Lexemes.BC, Lexemes.Bc, Lexemes.BD, Lexemes.Bd, Lexemes.BE, Lexemes.Be,
				Lexemes.t, Lexemes.P, Lexemes.ap, Lexemes.aQ, Lexemes.p, Lexemes.X, Lexemes.aX, Lexemes.aS,
				Lexemes.@as, Lexemes.aB, Lexemes.ae, Lexemes.Q, Lexemes.BO, Lexemes.ai, Lexemes.am, Lexemes.Bb,
				Lexemes.Z, Lexemes.bc, Lexemes.bj, Lexemes.Bx, Lexemes.BY, Lexemes.By, Lexemes.BZ, Lexemes.be,
				Lexemes.bF, Lexemes.bH, Lexemes.bh, Lexemes.bK, Lexemes.bA, Lexemes.bI, Lexemes.bi, Lexemes.bL,
				Lexemes.bl, Lexemes.bk, Lexemes.BW, Lexemes.Bw, Lexemes.BX, Lexemes.bD, Lexemes.bd, Lexemes.bE,
				Lexemes.bG, Lexemes.bg, Lexemes.ba, Lexemes.bb, Lexemes.bB, Lexemes.bf, Lexemes.Bv, Lexemes.bJ,
				Lexemes.Bz, Lexemes.bC, Lexemes.bM, Lexemes.bm, Lexemes.bN, Lexemes.bu, Lexemes.bt, Lexemes.bU,
				Lexemes.bs, Lexemes.by, Lexemes.bT, Lexemes.bW, Lexemes.bw, Lexemes.bY, Lexemes.bX, Lexemes.bV,
				Lexemes.bv, Lexemes.bx, Lexemes.bO, Lexemes.bn, Lexemes.CZ, Lexemes.CV, Lexemes.Cv, Lexemes.CW,
				Lexemes.Cw, Lexemes.CX, Lexemes.Cx, Lexemes.CY, Lexemes.Cy, Lexemes.bo, Lexemes.bp, Lexemes.bQ,
				Lexemes.bP, Lexemes.bq, Lexemes.bS, Lexemes.br, Lexemes.bR, Lexemes.CG, Lexemes.Cg, Lexemes.Cf,
				Lexemes.Cm, Lexemes.CN, Lexemes.CJ, Lexemes.CM, Lexemes.Ch, Lexemes.CH, Lexemes.CK, Lexemes.Ck,
				Lexemes.CL, Lexemes.Cj, Lexemes.Cl, Lexemes.Bt, Lexemes.BU, Lexemes.CF, Lexemes.bz, Lexemes.CA,
				Lexemes.Ca, Lexemes.CC, Lexemes.Cc, Lexemes.bZ, Lexemes.CD, Lexemes.Cd, Lexemes.CE, Lexemes.Cb,
				Lexemes.CB, Lexemes.Ce, Lexemes.BT, Lexemes.Bo, Lexemes.BS, Lexemes.Br, Lexemes.BR, Lexemes.Bs,
				Lexemes.BQ, Lexemes.Bp, Lexemes.BP, Lexemes.Bq, Lexemes.Cu, Lexemes.Cn, Lexemes.CU, Lexemes.Ci,
				Lexemes.CI, Lexemes.CP, Lexemes.CR, Lexemes.Co, Lexemes.CQ, Lexemes.Cs, Lexemes.CT, Lexemes.CO,
				Lexemes.Cp, Lexemes.Cq, Lexemes.Cr, Lexemes.CS, Lexemes.Ct
			});
			// The vertical StackPanel puts the caption first and the editor below it, and that
			// panel becomes the control's only content.
			StackPanel s = new StackPanel();
			s.Children.Add(label);
			s.Children.Add(lexemePicker);
			Content = s;
		}

		/// <summary>
		/// Return the lexeme picker.
		/// </summary>
		public LexemeEditor LexemePicker {
			get {
				return lexemePicker;
			}
		}
	}
}
