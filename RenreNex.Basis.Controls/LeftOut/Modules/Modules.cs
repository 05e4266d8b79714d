/*
 * Defines code-generation nodes for a conveyor: ConveyorUnit and the classes nested inside it
 * (SyncInflow, SyncLeakage, SyncCommit, MaxInflow, Outflow, Overflow, LeakageFlow), plus a
 * separate FacilityUnit. Each conveyor node keeps a B.InstanceDescr and follows one pattern.
 * Attach asserts the unit, passes the descriptor's operands to F, and returns a new node built
 * from k(). Refresh repeats those F calls on the stored descriptor and returns itself. GetStatus
 * and GetStatusOrThrow test the operands in a fixed order, and the Add* methods forward the
 * descriptor to the matching static helper under c.ConveyorCodeGen. FacilityUnit instead keeps a
 * code context, which may be null, and hands it to c.FacilityCodeGen.
 */
using System.Diagnostics;
using System.CodeDom;
using System.CodeDom.Compiler;
using Simulation.Qualeto;

namespace Modules
{
    /* actual auxiliary class definitions */

    public partial class ConveyorUnit: CodeGeneration.OperationNode
    {
	/// <summary>
	/// Keeps the descriptor and builds the translator once, so every later status call wraps the
	/// same cav object rather than a fresh one.
	/// </summary>
	public ConveyorUnit (B.InstanceDescr idescr): base()
	{
	    cau = idescr;
	    // The translator is built from the same descriptor that is stored in cau, so the two
	    // cannot refer to different descriptors unless cau is reassigned elsewhere.
	    cav = new C.ConveyorTranslator(idescr);
	}

	/// <summary>
	/// Works on the descriptor returned by cau.k(), not on cau itself, and returns a new node for
	/// that descriptor; this node's own fields are left unchanged.
	/// </summary>
	public override C.CodeVisitor Attach (a.CodeContext unit)
	{
	    var idescr = cau.k();
	    // Trace.Assert is compiled only when TRACE is defined, so in other builds a mismatched
	    // unit passes this point without any check.
	    System.Diagnostics.Trace.Assert (unit == idescr.A(), "unit == idescr.Conveyer");

	    // D() and d() are optional: each one is passed to F only when it is non-null. a() and B()
	    // below are passed without a null test, so the descriptor must supply them.
	    if (idescr.D() != null) {
		idescr.A().v().F(idescr.D());
	    }

	    if (idescr.d() != null) {
		idescr.A().v().F(idescr.d());
	    }

	    idescr.A().v().F(idescr.a());
	    idescr.A().v().F(idescr.B());

	    // The new node's constructor also builds its own ConveyorTranslator from idescr.
	    return new ConveyorUnit(idescr);
	}

	/// <summary>
	/// Unlike Attach, this uses the stored cau directly and returns this. It repeats the same F
	/// calls and then makes three more calls through w().
	/// </summary>
	public override C.CodeVisitor Refresh (a.CodeContext unit)
	{
	    System.Diagnostics.Trace.Assert (unit == cau.A(), "unit == descr.Conveyer");

	    if (cau.D() != null) {
		cau.A().v().F(cau.D());
	    }

	    if (cau.d() != null) {
		cau.A().v().F(cau.d());
	    }

	    cau.A().v().F(cau.a());
	    cau.A().v().F(cau.B());

	    // These three calls go through w() rather than v() and pass ad() of E(), e() and F().
	    // Attach has no equivalent, so they run only on refresh.
	    cau.A().w().F(cau.E().ad());
	    cau.A().w().F(cau.e().ad());
	    cau.A().w().F(cau.F().ad());
		
	    // Returning the same instance keeps cav and any state built on it; a caller that needs a
	    // fresh node must use Attach.
	    return this;
	}
	    
        /// <summary>
        /// Checks D() and then d(), skipping whichever is null. The first one whose u().b() is
        /// false ends the call with the shared als value. If neither fails (including when both are
        /// null), the result wraps the translator built in the constructor.
        /// </summary>
        public override a.CodeExpressionInfo GetStatus()
        {
	    if (cau.D() != null) {
		if (cau.D().u().b()) {
		    /* go next */
		} else {
		    return a.CodeExpressionInfo.als;
		}
	    }

	    if (cau.d() != null) {
		if (cau.d().u().b()) {
		    /* go next */
		} else {
		    return a.CodeExpressionInfo.als;
		}
	    }

	    return new a.CodeExpressionInfo (cav);
        }

        /// <summary>
        /// Runs the same checks in the same order as GetStatus, but throws instead. For example, if
        /// D() and d() both fail, the SpaceException carries D(), because D() is tested first.
        /// </summary>
        public override a.CodeExpressionInfo GetStatusOrThrow()
        {
	    if (cau.D() != null) {
		if (cau.D().u().b()) {
		    /* go next */
		} else {
		    throw new d.SpaceException(cau.D());
		}
	    }

	    if (cau.d() != null) {
		if (cau.d().u().b()) {
		    /* go next */
		} else {
		    throw new d.SpaceException(cau.d());
		}
	    }

	    return new a.CodeExpressionInfo(cav);
        }

	/// <summary>
	/// Each call returns a new ConveyorExpression without a context array, so its Get*Expression
	/// methods always use the context-free helpers.
	/// </summary>
	public override CodeExpressions.CodeExpressionResult CreateExpression()
	{
	    return new ConveyorExpression(this);
	}

	/// <summary>
	/// The context array is kept as given. Whether it is actually used depends on HasContext, which
	/// also requires the conveyor's A().T().i() to be non-null.
	/// </summary>
	public override CodeExpressions.CodeExpressionResult CreateExpression(System.CodeDom.CodeExpression[] cxt)
	{
	    return new ConveyorExpression(this, cxt);
	}

	/// <summary>
	/// The Add* methods send cau to same-named overloads of c.ConveyorCodeGen: A for members and
	/// statements, A with proc_i for a positioned insert, a for init statements and B for final
	/// statements.
	/// </summary>
	public override void AddMembers (System.CodeDom.CodeTypeMemberCollection ctmc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.A(ctmc, _lbl, cau);
	}

	public override void AddStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.A (csc, _lbl, cau);
	}

	public override void AddStatementsAt (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl, int proc_i)
	{
	    c.ConveyorCodeGen.A (csc, _lbl, proc_i, cau);
	}

	public override void AddInitStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.a (csc, _lbl, cau);
	}

	public override void AddFinalStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext u)
	{
	    c.ConveyorCodeGen.B (csc, u, cau);
	}

	/// <summary>
	/// Picks a display string in priority order. When j() is true, the fixed initial-part text
	/// wins. Otherwise a nonzero aB() on A() (for example 3) makes the result A().S(). If aB() is
	/// zero, the generic "conveyor.." text is returned.
	/// </summary>
	public override string ToString()
	{
	    // special case
	    if (cau.j()) {
		return "(... the initial only part of the conveyor ...)";
	    }
	    // else
	    if (cau.A().aB() != 0) {
		return cau.A().S();
	    }
	    // else
	    return "conveyor..";
	}

	/// <summary>
	/// This is the only conveyor node whose target is taken from the descriptor; the nested nodes
	/// below throw NotSupportedException here.
	/// </summary>
	public override C.Expression GetTarget()
	{
            return cau.l();
        }

	/* ..inner classes.. */

	protected partial class ConveyorExpression : CodeGeneration.ExpressionBase2, d.CodeEmitterBase, CodeExpressions.CodeExpressionResult
	{
	    /// <summary>
	    /// The optional context array; null means the expression was created without one.
	    /// </summary>
	    private System.CodeDom.CodeExpression[] cax;
	    /// <summary>
	    /// The owning node. Its private cau can be read here because this class is nested inside
	    /// ConveyorUnit.
	    /// </summary>
	    private global::Modules.ConveyorUnit caw;
	    /// <summary>
	    /// Chains to the two-argument constructor with a null context, so both construction paths
	    /// set the fields in one place.
	    /// </summary>
	    public ConveyorExpression (ConveyorUnit parent): this(parent, null)
	    {
	    }

	    public ConveyorExpression (ConveyorUnit parent, System.CodeDom.CodeExpression[] cxt)
	    {
		caw = parent;
		cax = cxt;
	    }

	    /// <summary>
	    /// A context counts only if the array exists and A().T().i() of the conveyor is non-null.
	    /// If the array is present but i() is null, the Get*Expression methods fall back to the
	    /// context-free overloads and ignore the array.
	    /// </summary>
	    bool HasContext ()
	    {
		return cax != null && caw.cau.A().T().i() != null;
	    }

	    /// <summary>
	    /// The three getters pick between the one-argument and two-argument overloads of a helper
	    /// (A for value, a for assign, B for bind). Each takes the descriptor and, with context,
	    /// the array first.
	    /// </summary>
	    public virtual System.CodeDom.CodeExpression GetValueExpression ()
	    {
		if (!HasContext()) {
		    return c.ConveyorCodeGen.A(caw.cau);
		} else {
		    return c.ConveyorCodeGen.A(cax, caw.cau);
		}
	    }

	    public virtual System.CodeDom.CodeExpression GetAssignExpression ()
	    {
		if (!HasContext()) {
		    return c.ConveyorCodeGen.a(caw.cau);
		} else {
		    return c.ConveyorCodeGen.a(cax, caw.cau);
		}
	    }

	    public virtual System.CodeDom.CodeExpression GetBindExpression ()
	    {
		if (!HasContext()) {
		    return c.ConveyorCodeGen.B(caw.cau);
		} else {
		    return c.ConveyorCodeGen.B(cax, caw.cau);
		}
	    }

	    /// <summary>
	    /// The four For* methods each fetch a different related unit from the descriptor (f, G, g,
	    /// H) and build that unit's expression through ForUnit.
	    /// </summary>
	    public CodeExpressions.CodeExpressionResult ForPrimary()
	    {
		return ForUnit(caw.cau.f());
	    }

	    public CodeExpressions.CodeExpressionResult ForSecondary()
	    {
		return ForUnit(caw.cau.G());
	    }

	    public CodeExpressions.CodeExpressionResult ForTertiary()
	    {
		return ForUnit(caw.cau.g());
	    }

	    public CodeExpressions.CodeExpressionResult ForQuaternary()
	    {
		return ForUnit(caw.cau.H());
	    }
	    
	    /// <summary>
	    /// Unlike the getters above, this tests only whether cax is null, not HasContext, so a
	    /// supplied array is passed to the related unit even when i() is null.
	    /// </summary>
	    CodeExpressions.CodeExpressionResult ForUnit (a.CodeContext unit)
	    {
		// A missing related unit is not skipped: the method ends in InvalidOperationException, so
		// callers must only ask for units that the descriptor provides.
		if (unit != null) {
		    if (cax == null) {
			return unit.Z().CreateExpression();
		    }
		    // else
		    return unit.Z().CreateExpression(cax);
		}
		// else
		throw new System.InvalidOperationException();
	    }
	}

    public partial class SyncInflow: Codegen.SyncUnitBase
    {
	/// <summary>
	/// Stores the descriptor only; unlike ConveyorUnit, no translator is built, and status results
	/// use a fixed ScalarKind value.
	/// </summary>
	public SyncInflow (B.InstanceDescr idescr): base()
	{
	    cay = idescr;
	}

	/// <summary>
	/// Asserts the unit against E(), then passes A() and b() to F unconditionally, and f() only
	/// when it is non-null, before returning a new node for k().
	/// </summary>
	public override C.CodeVisitor Attach (a.CodeContext unit)
	{
	    var idescr = cay.k();
	    System.Diagnostics.Trace.Assert (unit == idescr.E(), "unit == idescr.SyncInflow");
	    idescr.E().v().F(idescr.A());
	    idescr.E().v().F(idescr.b());

	    if (idescr.f() != null) {
		idescr.E().v().F(idescr.f());
	    }

	    return new SyncInflow(idescr);
	}

	/// <summary>
	/// Repeats Attach's F calls on the stored descriptor without going through k(), and returns the
	/// same instance.
	/// </summary>
	public override C.CodeVisitor Refresh (a.CodeContext unit)
	{
	    System.Diagnostics.Trace.Assert (unit == cay.E(), "unit == descr.SyncInflow");
	    cay.E().v().F(cay.A());
	    cay.E().v().F(cay.b());

	    if (cay.f() != null) {
		cay.E().v().F(cay.f());
	    }
		
	    return this;
	}
	    
        /// <summary>
        /// Only A() and b() are tested, A() first. f() is passed to F in Attach and Refresh but
        /// takes no part in this check.
        /// </summary>
        public override a.CodeExpressionInfo GetStatus()
        {
	    if (!cay.A().u().b()) {
		return a.CodeExpressionInfo.als; // stop processing
	    }

	    if (!cay.b().u().b()) {
		return a.CodeExpressionInfo.als; // stop processing
	    }

	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.ape);
        }

        /// <summary>
        /// Same order as GetStatus, so when both operands fail the exception carries A().
        /// </summary>
        public override a.CodeExpressionInfo GetStatusOrThrow()
        {
	    if (!cay.A().u().b()) {
		throw new d.SpaceException(cay.A());
	    }

	    if (!cay.b().u().b()) {
		throw new d.SpaceException(cay.b());
	    }

	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.ape);
        }
	    
	/// <summary>
	/// Code generation goes to the nested ConveyorInflowCodeGen, with the same A/a/B overload split
	/// as ConveyorUnit uses.
	/// </summary>
	public override void AddMembers (System.CodeDom.CodeTypeMemberCollection ctmc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.ConveyorInflowCodeGen.A(ctmc, _lbl, cay);
	}

	public override void AddStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.ConveyorInflowCodeGen.A (csc, _lbl, cay);
	}

	public override void AddStatementsAt (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl, int proc_i)
	{
	    c.ConveyorCodeGen.ConveyorInflowCodeGen.A (csc, _lbl, proc_i, cay);
	}

	public override void AddInitStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.ConveyorInflowCodeGen.a (csc, _lbl, cay);
	}

	public override void AddFinalStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext u)
	{
	    c.ConveyorCodeGen.ConveyorInflowCodeGen.B (csc, u, cay);
	}

	/// <summary>
	/// Returns a fixed string; unlike ConveyorUnit, nothing is read from the descriptor.
	/// </summary>
	public override string ToString()
	{
	    return "(... synchronizing the conveyor inflow ...)";
	}

	/// <summary>
	/// This node has no target; any caller of GetTarget must handle the exception.
	/// </summary>
	public override C.Expression GetTarget()
	{
            throw new System.NotSupportedException();
	}
    }

    public partial class SyncLeakage: Codegen.SyncUnitBase
    {
	/// <summary>
	/// Stores the descriptor; the sync nodes do not override CreateExpression in this class.
	/// </summary>
	public SyncLeakage (B.InstanceDescr idescr): base()
	{
	    caz = idescr;
	}

	/// <summary>
	/// Asserts against e(), passes E() to F unconditionally and c() only when it is non-null, then
	/// returns a new node for k().
	/// </summary>
	public override C.CodeVisitor Attach (a.CodeContext unit)
	{
	    var idescr = caz.k();
	    System.Diagnostics.Trace.Assert (unit == idescr.e(), "unit == idescr.SyncLeakage");
	    idescr.e().v().F(idescr.E());

	    if (idescr.c() != null) {
		idescr.e().v().F(idescr.c());
	    }

	    return new SyncLeakage(idescr);
	}

	public override C.CodeVisitor Refresh (a.CodeContext unit)
	{
	    System.Diagnostics.Trace.Assert (unit == caz.e(), "unit == descr.SyncLeakage");
	    caz.e().v().F(caz.E());

	    if (caz.c() != null) {
		caz.e().v().F(caz.c());
	    }

	    return this;
	}
	    
        /// <summary>
        /// E() is required and tested first. c() is tested only when present, so a null c() cannot
        /// cause the als result.
        /// </summary>
        public override a.CodeExpressionInfo GetStatus()
        {
	    if (!caz.E().u().b()) {
		return a.CodeExpressionInfo.als; // stop processing
	    }

	    // If c() is non-null and u().b() is false, the result is als; if it is true, execution
	    // falls through to the ScalarKind result.
	    if (caz.c() != null) {
		if (caz.c().u().b()) {
		    /* go next */
		} else {
		    return a.CodeExpressionInfo.als; // stop processing
		}
	    }

	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.ape);
        }

        /// <summary>
        /// Mirrors GetStatus: an E() failure is reported before any c() failure, and a null c() is
        /// never reported.
        /// </summary>
        public override a.CodeExpressionInfo GetStatusOrThrow()
        {
	    if (!caz.E().u().b()) {
		throw new d.SpaceException(caz.E());
	    }

	    if (caz.c() != null) {
		if (caz.c().u().b()) {
		    /* go next */
		} else {
		    throw new d.SpaceException(caz.c());
		}
	    }

	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.ape);
        }
	    
	/// <summary>
	/// Forwards to ConveyorLeakageCodeGen with the same overload split as the other nodes.
	/// </summary>
	public override void AddMembers (System.CodeDom.CodeTypeMemberCollection ctmc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.ConveyorLeakageCodeGen.A(ctmc, _lbl, caz);
	}

	public override void AddStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.ConveyorLeakageCodeGen.A (csc, _lbl, caz);
	}

	public override void AddStatementsAt (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl, int proc_i)
	{
	    c.ConveyorCodeGen.ConveyorLeakageCodeGen.A (csc, _lbl, proc_i, caz);
	}

	public override void AddInitStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.ConveyorLeakageCodeGen.a (csc, _lbl, caz);
	}

	public override void AddFinalStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext u)
	{
	    c.ConveyorCodeGen.ConveyorLeakageCodeGen.B (csc, u, caz);
	}

	public override string ToString()
	{
	    return "(... synchronizing the conveyor leakage ...)";
	}

	public override C.Expression GetTarget()
	{
            throw new System.NotSupportedException();
	}
    }

    public partial class SyncCommit: Codegen.SyncUnitBase
    {
	/// <summary>
	/// Stores the descriptor for the commit step; all other state comes from it.
	/// </summary>
	public SyncCommit (B.InstanceDescr idescr): base()
	{
	    cba = idescr;
	}

	/// <summary>
	/// Asserts against F(), then passes e(), b() and C() to F in that order, and c() last only when
	/// it is non-null.
	/// </summary>
	public override C.CodeVisitor Attach (a.CodeContext unit)
	{
	    var idescr = cba.k();
	    System.Diagnostics.Trace.Assert (unit == idescr.F(), "unit == idescr.SyncCommit");
	    idescr.F().v().F(idescr.e());
	    idescr.F().v().F(idescr.b());
	    idescr.F().v().F(idescr.C());

	    if (idescr.c() != null) {
		idescr.F().v().F(idescr.c());
	    }

	    return new SyncCommit(idescr);
	}

	public override C.CodeVisitor Refresh (a.CodeContext unit)
	{
	    System.Diagnostics.Trace.Assert (unit == cba.F(), "unit == descr.SyncCommit");
	    cba.F().v().F(cba.e());
	    cba.F().v().F(cba.b());
	    cba.F().v().F(cba.C());

	    if (cba.c() != null) {
		cba.F().v().F(cba.c());
	    }

	    return this;
	}
	    
        /// <summary>
        /// Tests the three required operands in the order e(), b(), C(), then the optional c(). The
        /// first failure decides the result, so later operands are not examined.
        /// </summary>
        public override a.CodeExpressionInfo GetStatus()
        {
	    if (!cba.e().u().b()) {
		return a.CodeExpressionInfo.als; // stop processing
	    }

	    if (!cba.b().u().b()) {
		return a.CodeExpressionInfo.als; // stop processing
	    }

	    if (!cba.C().u().b()) {
		return a.CodeExpressionInfo.als; // stop processing
	    }

	    // A null c() counts as satisfied; only a present c() whose u().b() is false returns als.
	    if (cba.c() != null) {
		if (cba.c().u().b()) {
		    /* go next */
		} else {
		    return a.CodeExpressionInfo.als; // stop processing
		}
	    }

	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.ape);
        }

        /// <summary>
        /// Uses the same order as GetStatus. If b() and C() both fail, for example, the exception
        /// carries b().
        /// </summary>
        public override a.CodeExpressionInfo GetStatusOrThrow()
        {
	    if (!cba.e().u().b()) {
		throw new d.SpaceException(cba.e());
	    }

	    if (!cba.b().u().b()) {
		throw new d.SpaceException(cba.b());
	    }

	    if (!cba.C().u().b()) {
		throw new d.SpaceException(cba.C());
	    }

	    if (cba.c() != null) {
		if (cba.c().u().b()) {
		    /* go next */
		} else {
		    throw new d.SpaceException(cba.c());
		}
	    }

	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.ape);
        }
	    
	/// <summary>
	/// Forwards to ConveyorCommitCodeGen using the same A/a/B overload split.
	/// </summary>
	public override void AddMembers (System.CodeDom.CodeTypeMemberCollection ctmc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.ConveyorCommitCodeGen.A(ctmc, _lbl, cba);
	}

	public override void AddStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.ConveyorCommitCodeGen.A (csc, _lbl, cba);
	}

	public override void AddStatementsAt (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl, int proc_i)
	{
	    c.ConveyorCodeGen.ConveyorCommitCodeGen.A (csc, _lbl, proc_i, cba);
	}

	public override void AddInitStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.ConveyorCommitCodeGen.a (csc, _lbl, cba);
	}

	public override void AddFinalStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext u)
	{
	    c.ConveyorCodeGen.ConveyorCommitCodeGen.B (csc, u, cba);
	}

	public override string ToString()
	{
	    return "(... committing the conveyor update ...)";
	}

	public override C.Expression GetTarget()
	{
            throw new System.NotSupportedException();
	}
    }

    public partial class MaxInflow: CodeGeneration.OperationNode
    {
	/// <summary>
	/// Stores the descriptor; this node depends on a single operand.
	/// </summary>
	public MaxInflow (B.InstanceDescr idescr): base()
	{
	    cbb = idescr;
	}

	/// <summary>
	/// Asserts against f() and passes only A() to F before returning a new node for k().
	/// </summary>
	public override C.CodeVisitor Attach (a.CodeContext unit)
	{
	    var idescr = cbb.k();
	    System.Diagnostics.Trace.Assert (unit == idescr.f(), "unit == idescr.MaxInflow");
	    idescr.f().v().F(idescr.A());

	    return new MaxInflow(idescr);
	}

	/// <summary>
	/// Same single F call as Attach, on the stored descriptor, returning this.
	/// </summary>
	public override C.CodeVisitor Refresh (a.CodeContext unit)
	{
	    System.Diagnostics.Trace.Assert (unit == cbb.f(), "unit == descr.MaxInflow");
	    cbb.f().v().F(cbb.A());

	    return this;
	}
	    
        /// <summary>
        /// A() is the only operand tested, so the result is either als or the ScalarKind value.
        /// </summary>
        public override a.CodeExpressionInfo GetStatus()
        {
	    if (!cbb.A().u().b()) {
		return a.CodeExpressionInfo.als; // stop processing
	    }

	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.ape);
        }

        public override a.CodeExpressionInfo GetStatusOrThrow()
        {
	    if (!cbb.A().u().b()) {
		throw new d.SpaceException(cbb.A());
	    }

	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.ape);
        }

	/// <summary>
	/// Unlike the sync nodes, this node produces expressions; each call returns a new
	/// MaxInflowExpression.
	/// </summary>
	public override CodeExpressions.CodeExpressionResult CreateExpression()
	{
	    return new MaxInflowExpression(this);
	}

	public override CodeExpressions.CodeExpressionResult CreateExpression(System.CodeDom.CodeExpression[] cxt)
	{
	    return new MaxInflowExpression(this, cxt);
	}
	    
	/// <summary>
	/// Forwards to MaxInflowCodeGen, which also supplies the value, assign and bind helpers used by
	/// the nested expression.
	/// </summary>
	public override void AddMembers (System.CodeDom.CodeTypeMemberCollection ctmc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.MaxInflowCodeGen.A(ctmc, _lbl, cbb);
	}

	public override void AddStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.MaxInflowCodeGen.A (csc, _lbl, cbb);
	}

	public override void AddStatementsAt (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl, int proc_i)
	{
	    c.ConveyorCodeGen.MaxInflowCodeGen.A (csc, _lbl, proc_i, cbb);
	}

	public override void AddInitStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.MaxInflowCodeGen.a (csc, _lbl, cbb);
	}

	public override void AddFinalStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext u)
	{
	    c.ConveyorCodeGen.MaxInflowCodeGen.B (csc, u, cbb);
	}

	public override string ToString()
	{
	    return "(... the conveyor maxinflow ...)";
	}

	public override C.Expression GetTarget()
	{
            throw new System.NotSupportedException();
	}

	/* ..inner classes.. */

	protected partial class MaxInflowExpression : d.CodeEmitterBase, CodeExpressions.CodeExpressionResult
	{
	    /// <summary>
	    /// The optional context array; null when created through the one-argument constructor.
	    /// </summary>
	    private System.CodeDom.CodeExpression[] cbc;
	    /// <summary>
	    /// The owning node, named with the path through ConveyorUnit because MaxInflow is nested in
	    /// it; its private cbb is reachable from here.
	    /// </summary>
	    private global::Modules.ConveyorUnit.MaxInflow A;
	    public MaxInflowExpression (MaxInflow parent): this(parent, null)
	    {
	    }

	    public MaxInflowExpression (MaxInflow parent, System.CodeDom.CodeExpression[] cxt)
	    {
		this.A = parent;
		cbc = cxt;
	    }

	    /// <summary>
	    /// Needs both the array and a non-null A().T().i() on the descriptor; otherwise the array
	    /// is ignored by the getters below.
	    /// </summary>
	    bool HasContext ()
	    {
		return cbc != null && A.cbb.A().T().i() != null;
	    }

	    /// <summary>
	    /// The getters call the A, a and B helpers of MaxInflowCodeGen, adding the array as the
	    /// first argument only when HasContext is true.
	    /// </summary>
	    public virtual System.CodeDom.CodeExpression GetValueExpression ()
	    {
		if (!HasContext()) {
		    return c.ConveyorCodeGen.MaxInflowCodeGen.A(A.cbb);
		} else {
		    return c.ConveyorCodeGen.MaxInflowCodeGen.A(cbc, A.cbb);
		}
	    }

	    public virtual System.CodeDom.CodeExpression GetAssignExpression ()
	    {
		if (!HasContext()) {
		    return c.ConveyorCodeGen.MaxInflowCodeGen.a(A.cbb);
		} else {
		    return c.ConveyorCodeGen.MaxInflowCodeGen.a(cbc, A.cbb);
		}
	    }

	    public virtual System.CodeDom.CodeExpression GetBindExpression ()
	    {
		if (!HasContext()) {
		    return c.ConveyorCodeGen.MaxInflowCodeGen.B(A.cbb);
		} else {
		    return c.ConveyorCodeGen.MaxInflowCodeGen.B(cbc, A.cbb);
		}
	    }
	}
    }

    public partial class Outflow: CodeGeneration.OperationNode
    {
	/// <summary>
	/// Stores the descriptor; the outflow node depends on F() and A().
	/// </summary>
	public Outflow (B.InstanceDescr idescr): base()
	{
	    cbd = idescr;
	}

	/// <summary>
	/// Asserts against G(), then passes F() and A() to F in that order, with no optional operands.
	/// </summary>
	public override C.CodeVisitor Attach (a.CodeContext unit)
	{
	    var idescr = cbd.k();
	    System.Diagnostics.Trace.Assert (unit == idescr.G(), "unit == idescr.Outflow");
	    idescr.G().v().F(idescr.F());
	    idescr.G().v().F(idescr.A());

	    return new Outflow(idescr);
	}

	public override C.CodeVisitor Refresh (a.CodeContext unit)
	{
	    System.Diagnostics.Trace.Assert (unit == cbd.G(), "unit == descr.Outflow");
	    cbd.G().v().F(cbd.F());
	    cbd.G().v().F(cbd.A());

	    return this;
	}
	    
        /// <summary>
        /// F() is tested before A(); both are required, and the first failure returns als.
        /// </summary>
        public override a.CodeExpressionInfo GetStatus()
        {
	    if (!cbd.F().u().b()) {
		return a.CodeExpressionInfo.als; // stop processing
	    }

	    if (!cbd.A().u().b()) {
		return a.CodeExpressionInfo.als; // stop processing
	    }

	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.ape);
        }

        public override a.CodeExpressionInfo GetStatusOrThrow()
        {
	    if (!cbd.F().u().b()) {
		throw new d.SpaceException(cbd.F());
	    }

	    if (!cbd.A().u().b()) {
		throw new d.SpaceException(cbd.A());
	    }

	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.ape);
        }

	/// <summary>
	/// Each call builds a fresh OutflowExpression bound to this node.
	/// </summary>
	public override CodeExpressions.CodeExpressionResult CreateExpression()
	{
	    return new OutflowExpression(this);
	}

	public override CodeExpressions.CodeExpressionResult CreateExpression(System.CodeDom.CodeExpression[] cxt)
	{
	    return new OutflowExpression(this, cxt);
	}
	    
	/// <summary>
	/// Forwards to OutflowCodeGen with the shared A/a/B overload split.
	/// </summary>
	public override void AddMembers (System.CodeDom.CodeTypeMemberCollection ctmc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.OutflowCodeGen.A(ctmc, _lbl, cbd);
	}

	public override void AddStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.OutflowCodeGen.A (csc, _lbl, cbd);
	}

	public override void AddStatementsAt (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl, int proc_i)
	{
	    c.ConveyorCodeGen.OutflowCodeGen.A (csc, _lbl, proc_i, cbd);
	}

	public override void AddInitStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.OutflowCodeGen.a (csc, _lbl, cbd);
	}

	public override void AddFinalStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext u)
	{
	    c.ConveyorCodeGen.OutflowCodeGen.B (csc, u, cbd);
	}

	public override string ToString()
	{
	    return "(... the conveyor outflow ...)";
	}

	public override C.Expression GetTarget()
	{
            throw new System.NotSupportedException();
	}

	/* ..inner classes.. */

	protected partial class OutflowExpression : d.CodeEmitterBase, CodeExpressions.CodeExpressionResult
	{
	    /// <summary>
	    /// The optional context array; only HasContext decides whether it reaches the helpers.
	    /// </summary>
	    private System.CodeDom.CodeExpression[] cbe;
	    private global::Modules.ConveyorUnit.Outflow A;
	    public OutflowExpression (Outflow parent): this(parent, null)
	    {
	    }

	    public OutflowExpression (Outflow parent, System.CodeDom.CodeExpression[] cxt)
	    {
		this.A = parent;
		cbe = cxt;
	    }

	    /// <summary>
	    /// Tests the same A().T().i() chain as the other expression classes, here through cbd.
	    /// </summary>
	    bool HasContext ()
	    {
		return cbe != null && A.cbd.A().T().i() != null;
	    }

	    public virtual System.CodeDom.CodeExpression GetValueExpression ()
	    {
		if (!HasContext()) {
		    return c.ConveyorCodeGen.OutflowCodeGen.A(A.cbd);
		} else {
		    return c.ConveyorCodeGen.OutflowCodeGen.A(cbe, A.cbd);
		}
	    }

	    public virtual System.CodeDom.CodeExpression GetAssignExpression ()
	    {
		if (!HasContext()) {
		    return c.ConveyorCodeGen.OutflowCodeGen.a(A.cbd);
		} else {
		    return c.ConveyorCodeGen.OutflowCodeGen.a(cbe, A.cbd);
		}
	    }

	    public virtual System.CodeDom.CodeExpression GetBindExpression ()
	    {
		if (!HasContext()) {
		    return c.ConveyorCodeGen.OutflowCodeGen.B(A.cbd);
		} else {
		    return c.ConveyorCodeGen.OutflowCodeGen.B(cbe, A.cbd);
		}
	    }
	}
    }

    public partial class Overflow: CodeGeneration.OperationNode
    {
	/// <summary>
	/// Stores the descriptor; the checks and F calls match Outflow, but the unit is asserted
	/// against g().
	/// </summary>
	public Overflow (B.InstanceDescr idescr): base()
	{
	    cbf = idescr;
	}

	/// <summary>
	/// Asserts against g(), then passes F() and A() to F, and returns a new node for k().
	/// </summary>
	public override C.CodeVisitor Attach (a.CodeContext unit)
	{
	    var idescr = cbf.k();
	    System.Diagnostics.Trace.Assert (unit == idescr.g(), "unit == idescr.Overflow");
	    idescr.g().v().F(idescr.F());
	    idescr.g().v().F(idescr.A());

	    return new Overflow(idescr);
	}

	public override C.CodeVisitor Refresh (a.CodeContext unit)
	{
	    System.Diagnostics.Trace.Assert (unit == cbf.g(), "unit == descr.Overflow");
	    cbf.g().v().F(cbf.F());
	    cbf.g().v().F(cbf.A());

	    return this;
	}
	    
        /// <summary>
        /// The order F() then A() decides which failure wins; GetStatusOrThrow below keeps the same
        /// order.
        /// </summary>
        public override a.CodeExpressionInfo GetStatus()
        {
	    if (!cbf.F().u().b()) {
		return a.CodeExpressionInfo.als; // stop processing
	    }

	    if (!cbf.A().u().b()) {
		return a.CodeExpressionInfo.als; // stop processing
	    }

	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.ape);
        }

        public override a.CodeExpressionInfo GetStatusOrThrow()
        {
	    if (!cbf.F().u().b()) {
		throw new d.SpaceException(cbf.F());
	    }

	    if (!cbf.A().u().b()) {
		throw new d.SpaceException(cbf.A());
	    }

	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.ape);
        }

	public override CodeExpressions.CodeExpressionResult CreateExpression()
	{
	    return new OverflowExpression(this);
	}

	public override CodeExpressions.CodeExpressionResult CreateExpression(System.CodeDom.CodeExpression[] cxt)
	{
	    return new OverflowExpression(this, cxt);
	}
	    
	/// <summary>
	/// Forwards to OverflowCodeGen, which supplies both the statement builders and the expression
	/// helpers.
	/// </summary>
	public override void AddMembers (System.CodeDom.CodeTypeMemberCollection ctmc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.OverflowCodeGen.A(ctmc, _lbl, cbf);
	}

	public override void AddStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.OverflowCodeGen.A (csc, _lbl, cbf);
	}

	public override void AddStatementsAt (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl, int proc_i)
	{
	    c.ConveyorCodeGen.OverflowCodeGen.A (csc, _lbl, proc_i, cbf);
	}

	public override void AddInitStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.OverflowCodeGen.a (csc, _lbl, cbf);
	}

	public override void AddFinalStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext u)
	{
	    c.ConveyorCodeGen.OverflowCodeGen.B (csc, u, cbf);
	}

	public override string ToString()
	{
	    return "(... the conveyor overflow ...)";
	}

	public override C.Expression GetTarget()
	{
            throw new System.NotSupportedException();
	}

	/* ..inner classes.. */

	protected partial class OverflowExpression : d.CodeEmitterBase, CodeExpressions.CodeExpressionResult
	{
	    /// <summary>
	    /// The optional context array, set only by the two-argument constructor.
	    /// </summary>
	    private System.CodeDom.CodeExpression[] cbg;
	    private global::Modules.ConveyorUnit.Overflow A;
	    public OverflowExpression (Overflow parent): this(parent, null)
	    {
	    }

	    public OverflowExpression (Overflow parent, System.CodeDom.CodeExpression[] cxt)
	    {
		this.A = parent;
		cbg = cxt;
	    }

	    /// <summary>
	    /// With a non-null array but a null i(), the context-free helper overloads are used.
	    /// </summary>
	    bool HasContext ()
	    {
		return cbg != null && A.cbf.A().T().i() != null;
	    }

	    public virtual System.CodeDom.CodeExpression GetValueExpression ()
	    {
		if (!HasContext()) {
		    return c.ConveyorCodeGen.OverflowCodeGen.A(A.cbf);
		} else {
		    return c.ConveyorCodeGen.OverflowCodeGen.A(cbg, A.cbf);
		}
	    }

	    public virtual System.CodeDom.CodeExpression GetAssignExpression ()
	    {
		if (!HasContext()) {
		    return c.ConveyorCodeGen.OverflowCodeGen.a(A.cbf);
		} else {
		    return c.ConveyorCodeGen.OverflowCodeGen.a(cbg, A.cbf);
		}
	    }

	    public virtual System.CodeDom.CodeExpression GetBindExpression ()
	    {
		if (!HasContext()) {
		    return c.ConveyorCodeGen.OverflowCodeGen.B(A.cbf);
		} else {
		    return c.ConveyorCodeGen.OverflowCodeGen.B(cbg, A.cbf);
		}
	    }
	}
    }

    public partial class LeakageFlow: CodeGeneration.OperationNode
    {
	/// <summary>
	/// Stores the descriptor; the checks and F calls match Outflow, but the unit is asserted
	/// against H().
	/// </summary>
	public LeakageFlow (B.InstanceDescr idescr): base()
	{
	    cbh = idescr;
	}

	/// <summary>
	/// Asserts against H(), passes F() and A() to F in that order, and returns a new node for k().
	/// </summary>
	public override C.CodeVisitor Attach (a.CodeContext unit)
	{
	    var idescr = cbh.k();
	    System.Diagnostics.Trace.Assert (unit == idescr.H(), "unit == idescr.LeakageFlow");
	    idescr.H().v().F(idescr.F());
	    idescr.H().v().F(idescr.A());

	    return new LeakageFlow(idescr);
	}

	public override C.CodeVisitor Refresh (a.CodeContext unit)
	{
	    System.Diagnostics.Trace.Assert (unit == cbh.H(), "unit == descr.LeakageFlow");
	    cbh.H().v().F(cbh.F());
	    cbh.H().v().F(cbh.A());

	    return this;
	}
	    
        /// <summary>
        /// Both operands are required; F() is tested first, so its failure is the one reported.
        /// </summary>
        public override a.CodeExpressionInfo GetStatus()
        {
	    if (!cbh.F().u().b()) {
		return a.CodeExpressionInfo.als; // stop processing
	    }

	    if (!cbh.A().u().b()) {
		return a.CodeExpressionInfo.als; // stop processing
	    }

	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.ape);
        }

        public override a.CodeExpressionInfo GetStatusOrThrow()
        {
	    if (!cbh.F().u().b()) {
		throw new d.SpaceException(cbh.F());
	    }

	    if (!cbh.A().u().b()) {
		throw new d.SpaceException(cbh.A());
	    }

	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.ape);
        }

	public override CodeExpressions.CodeExpressionResult CreateExpression()
	{
	    return new LeakageFlowExpression(this);
	}

	public override CodeExpressions.CodeExpressionResult CreateExpression(System.CodeDom.CodeExpression[] cxt)
	{
	    return new LeakageFlowExpression(this, cxt);
	}
	    
	/// <summary>
	/// Forwards to LeakageFlowCodeGen with the shared A/a/B overload split.
	/// </summary>
	public override void AddMembers (System.CodeDom.CodeTypeMemberCollection ctmc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.LeakageFlowCodeGen.A(ctmc, _lbl, cbh);
	}

	public override void AddStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.LeakageFlowCodeGen.A (csc, _lbl, cbh);
	}

	public override void AddStatementsAt (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl, int proc_i)
	{
	    c.ConveyorCodeGen.LeakageFlowCodeGen.A (csc, _lbl, proc_i, cbh);
	}

	public override void AddInitStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.ConveyorCodeGen.LeakageFlowCodeGen.a (csc, _lbl, cbh);
	}

	public override void AddFinalStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext u)
	{
	    c.ConveyorCodeGen.LeakageFlowCodeGen.B (csc, u, cbh);
	}

	public override string ToString()
	{
	    return "(... the conveyor leakage flow ...)";
	}

	public override C.Expression GetTarget()
	{
            throw new System.NotSupportedException();
	}

	/* ..inner classes.. */

	protected partial class LeakageFlowExpression : d.CodeEmitterBase, CodeExpressions.CodeExpressionResult
	{
	    /// <summary>
	    /// The optional context array; null when created without one.
	    /// </summary>
	    private System.CodeDom.CodeExpression[] cbi;
	    private global::Modules.ConveyorUnit.LeakageFlow A;
	    public LeakageFlowExpression (LeakageFlow parent): this(parent, null)
	    {
	    }

	    public LeakageFlowExpression (LeakageFlow parent, System.CodeDom.CodeExpression[] cxt)
	    {
		this.A = parent;
		cbi = cxt;
	    }

	    /// <summary>
	    /// Same two-part rule as the other expression classes, read through cbh.
	    /// </summary>
	    bool HasContext ()
	    {
		return cbi != null && A.cbh.A().T().i() != null;
	    }

	    public virtual System.CodeDom.CodeExpression GetValueExpression ()
	    {
		if (!HasContext()) {
		    return c.ConveyorCodeGen.LeakageFlowCodeGen.A(A.cbh);
		} else {
		    return c.ConveyorCodeGen.LeakageFlowCodeGen.A(cbi, A.cbh);
		}
	    }

	    public virtual System.CodeDom.CodeExpression GetAssignExpression ()
	    {
		if (!HasContext()) {
		    return c.ConveyorCodeGen.LeakageFlowCodeGen.a(A.cbh);
		} else {
		    return c.ConveyorCodeGen.LeakageFlowCodeGen.a(cbi, A.cbh);
		}
	    }

	    /// <summary>
	    /// As with the value and assign getters, the array goes first in the two-argument overload.
	    /// </summary>
	    public virtual System.CodeDom.CodeExpression GetBindExpression ()
	    {
		if (!HasContext()) {
		    return c.ConveyorCodeGen.LeakageFlowCodeGen.B(A.cbh);
		} else {
		    return c.ConveyorCodeGen.LeakageFlowCodeGen.B(cbi, A.cbh);
		}
	    }
	}
    }
    }
}

namespace Modules
{
    public partial class FacilityUnit: CodeGeneration.OperationNode
    {
	/// <summary>
	/// Used by Attach and Refresh to bind a node to the given context.
	/// </summary>
	protected FacilityUnit (a.CodeContext unit)
	{
	    cbk = unit;
	}

	/// <summary>
	/// Leaves the context null. Code generation on such a node passes null to every
	/// c.FacilityCodeGen helper, and its expressions carry a null A.
	/// </summary>
	public FacilityUnit ()
	{
	    cbk = null; // optional
	}

	/// <summary>
	/// Attach and Refresh behave the same: neither asserts the unit, and both return a new node
	/// holding it, so this instance keeps its own context.
	/// </summary>
	public override C.CodeVisitor Attach (a.CodeContext unit)
	{
	    return new FacilityUnit (unit);
	}

	public override C.CodeVisitor Refresh (a.CodeContext unit)
	{
	    return new FacilityUnit (unit);
	}

        /// <summary>
        /// The status is fixed: both methods return the aqd kind, and neither can fail or throw.
        /// </summary>
        public override a.CodeExpressionInfo GetStatus()
        {
	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.aqd);
        }

        public override a.CodeExpressionInfo GetStatusOrThrow()
        {
	    return new a.CodeExpressionInfo(ExpressionSemantics.ScalarKind.aqd);
        }

	/// <summary>
	/// The _cxt argument is not used; the text is the same for every context.
	/// </summary>
	public override string GetDisplayText (string _cxt)
	{
	    return "TranslationOptionModule.CreateFacility()";
	}

	public override CodeExpressions.CodeExpressionResult CreateExpression()
	{
	    return new FacilityExpression(this);
	}

	public override CodeExpressions.CodeExpressionResult CreateExpression(System.CodeDom.CodeExpression[] cxt)
	{
	    return new FacilityExpression(this, cxt);
	}

	/// <summary>
	/// Every Add* method passes the stored context, not a descriptor, to the matching overload of
	/// c.FacilityCodeGen.
	/// </summary>
	public override void AddMembers (System.CodeDom.CodeTypeMemberCollection ctmc, a.CodeGenContext _lbl)
	{
	    c.FacilityCodeGen.A (ctmc, _lbl, cbk);
	}

	public override void AddStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.FacilityCodeGen.A (csc, _lbl, cbk);
	}

	public override void AddStatementsAt (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl, int proc_i)
	{
	    c.FacilityCodeGen.A (csc, _lbl, proc_i, cbk);
	}

	public override void AddInitStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext _lbl)
	{
	    c.FacilityCodeGen.a (csc, _lbl, cbk);
	}

	public override void AddFinalStatements (System.CodeDom.CodeStatementCollection csc, a.CodeGenContext u)
	{
	    c.FacilityCodeGen.B (csc, u, cbk);
	}

	/// <summary>
	/// Returns a new FacilityBuilder on each call, unlike the conveyor nodes, which read their
	/// target from the descriptor or throw.
	/// </summary>
	public override C.Expression GetTarget()
	{
	    return new Constructors.FacilityBuilder();
	}

        /// <summary>
        /// A fixed string, separate from GetDisplayText, which returns a different fixed text.
        /// </summary>
        public override string ToString()
        {
            return "Facility.create()";
	}

	/* ..inner classes.. */

	protected partial class FacilityExpression: d.ExpressionSourceBase, CodeExpressions.CodeExpressionResult
	{
	    /// <summary>
	    /// The optional context array. Unlike the conveyor expressions, only its null state chooses
	    /// the builder overload.
	    /// </summary>
	    private System.CodeDom.CodeExpression[] cbl;
	    /// <summary>
	    /// Copies the parent's context at construction and builds a constant-1 emitter without
	    /// context.
	    /// </summary>
	    public FacilityExpression (FacilityUnit parent)
	    {
		A = parent.cbk;
		cbl = null;
		// The constant emitter is built once here, so GetInnerExpression returns the value form of
		// the same emitter each time.
		cbm = new Expressions.IntConstant(1).CreateEmitter();
	    }

	    /// <summary>
	    /// The same array is used both for the stored context and for building the constant
	    /// emitter.
	    /// </summary>
	    public FacilityExpression (FacilityUnit parent, System.CodeDom.CodeExpression[] cxt)
	    {
		A = parent.cbk;
		cbl = cxt;
		cbm = new Expressions.IntConstant(1).CreateEmitter(cxt);
	    }

	    /// <summary>
	    /// Picks the helper overload only by whether the array is null; no other condition is
	    /// checked. The array comes after the context argument here.
	    /// </summary>
	    public virtual System.CodeDom.CodeExpression BuildExpression ()
	    {
		if (cbl == null) {
		    return c.FacilityCodeGen.A(A);
		} else {
		    return c.FacilityCodeGen.A(A, cbl);
		}
	    }

	    /// <summary>
	    /// Returns the value form of the constant-1 emitter, not its assign form.
	    /// </summary>
	    public virtual System.CodeDom.CodeExpression GetInnerExpression ()
	    {
		return cbm.GetValueExpression();
	    }
	}
    }
}
