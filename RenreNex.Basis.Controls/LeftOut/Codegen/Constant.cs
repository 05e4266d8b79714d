/*
 * Generates CodeDom output for one stored value: a field named "var" plus a number, the statements
 * that fill it, and an accessor through which other code reads it. Every emitter takes the kind
 * from context.u() and branches on its predicates. The same kind picks the declared type in
 * GetTypeReference and the read member in the matching GetValueExpression overload, so the three
 * must stay in step. HasStorage() decides whether anything is declared or written, and a non-null
 * context.T().i() switches to the indexed form, where a block supplies the indices and wraps the
 * assignment. TargetAccessor holds the node and re-reads the context on each call.
 */
using System;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;
using Simulation.Qualeto.Blocks;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Codegen
{
/// <summary>
/// Code node for a stored value. When HasStorage() holds, it owns one field named "var" plus
/// context.R(). AddFieldDeclaration declares it and the Add*Assignment methods write it. Both the
/// field type and the read path follow the kind from context.u().
/// </summary>
public class Constant : CodeGeneration.OperationNode
{
    /// <summary>
    /// Read afresh on every call by the emitters, HasStorage, GetFieldReference and the accessor.
    /// Nothing derived from it is cached, so the kind, storage flag, indexing and field number in
    /// the output are whatever the context answers at that moment. It is null only after the
    /// one-argument constructor.
    /// </summary>
    private a.CodeContext context;
    /// <summary>
    /// Supplies every answer that is not taken from the context: value and data types, translation,
    /// numeric values, and, through A() and A(indices), the source that most assignment branches
    /// read. GetSourceTarget can bypass it for reads when context.ac() holds.
    /// </summary>
    private C.Expression expression;

    /// <summary>
    /// The context decides field name, kind, indexing and storage; the expression supplies values
    /// and types.
    /// </summary>
    public Constant(a.CodeContext context, C.Expression expression)
    {
        // Neither argument is checked for null. A null context is noticed only when a member that
        // reads the context runs.
        this.context = context;
        this.expression = expression;
    }

    /// <summary>
    /// Leaves context null. Every member that reads context then fails with NullReferenceException:
    /// field declaration, all emitters, GetSourceTarget, and every TargetAccessor read. Only
    /// members that use the expression alone, such as Resolve, GetValueType, Translate and
    /// ToString, work on such an instance.
    /// </summary>
    public Constant(C.Expression expression)
    {
        context = null;
        this.expression = expression;
    }

    /// <summary>
    /// Resolve builds from expression.G(ctx), while ResolveChild uses expression.g(ctx). The two
    /// are different members and are not interchangeable.
    /// </summary>
    public override C.CodeVisitor Resolve(a.CodeContext ctx) => new L.g(ctx , expression.G(ctx));

    /// <summary>
    /// A Constant is kept, bound to the new context, unless ctx.aA() equals global::a.b.a. In that
    /// case the child becomes an L.g as in Resolve, still built from expression.g(ctx).
    /// </summary>
    public override C.CodeVisitor ResolveChild(a.CodeContext ctx) => (ctx.aA() != global::a.b.a) ? new Constant(ctx, expression.g(ctx)) : new L.g(ctx, expression.g(ctx));

    /// <summary>
    /// GetValueType, GetDataType and GetDataTypeWrapper ask three different members of the
    /// expression (V, v and W) and never consult context.u(). The types reported here and the field
    /// type that GetTypeReference declares are therefore computed separately, and they agree only
    /// when the expression and the context agree.
    /// </summary>
    public override a.CodeTypeInfo GetValueType() => expression.V();

    public override a.CodeExpressionInfo GetDataType() => expression.v();

    public override a.CodeExpressionInfo GetDataTypeWrapper() => expression.W();

    /// <summary>
    /// The string goes to the expression unchanged and its result is returned; the node adds
    /// nothing of its own.
    /// </summary>
    public override string Translate(string text) => expression.a(text);

    /// <summary>
    /// Both numeric getters pass the expression's nullable result through, so a null from the
    /// expression stays null. No conversion between the double and int forms happens here.
    /// </summary>
    public override double? GetDoubleValue() => expression.X();

    public override int? GetIntValue() => expression.x();

    /// <summary>
    /// True only when the wrapped expression is a Referencing.C.
    /// </summary>
    public override bool IsCompound() => expression is Referencing.C;

    /// <summary>
    /// The read source is chosen on each call. When context.ac() is false it is the wrapped
    /// expression; otherwise it is the one reached through context.aD().Z(). Only the b() branch of
    /// AddAssignmentStatement reads through here.
    /// </summary>
    private CodeExpressions.CodeExpressionResult GetSourceTarget()
    {
        // The conditional evaluates only one arm. With ac() false, aD() is never called. With ac()
        // true, the read comes from aD().Z(), while the wrapped expression still decides types,
        // ToString and GetSourceNode.
        return (!context.ac()) ? expression.A() : context.aD().Z().A();
    }

    /// <summary>
    /// Indexed form of GetSourceTarget with the same choice of source. The indices must come from
    /// the block whose statements receive the assignment.
    /// </summary>
    private CodeExpressions.CodeExpressionResult GetIndexedSourceTarget(System.CodeDom.CodeExpression[] indices)
    {
        // Both arms get the same indices array, so whichever source is chosen, the block that
        // produced the array governs it. An array from a different block would read a different
        // element from the one GetIndexedFieldReference writes.
        return (!context.ac()) ? expression.A(indices) : context.aD().Z().A(indices);
    }

    /// <summary>
    /// Virtual so a derived node can replace the source used by AddIndexedAssignment,
    /// AddSetterAssignment and TargetAccessor. Unlike GetSourceTarget it never looks at
    /// context.ac().
    /// </summary>
    public virtual CodeExpressions.CodeExpressionResult GetBaseTarget() => expression.A();

    /// <summary>
    /// Indexed partner of GetBaseTarget. TargetAccessor.GetTarget and the F()-block branches choose
    /// between the two by indexing, so overriding only one of them gives indexed and non-indexed
    /// reads different sources.
    /// </summary>
    public virtual CodeExpressions.CodeExpressionResult GetIndexedBaseTarget(System.CodeDom.CodeExpression[] indices) => expression.A(indices);

    /// <summary>
    /// The accessor holds this node, not a snapshot. Every read re-evaluates kind, storage and
    /// indexing from the node's context.
    /// </summary>
    public override CodeExpressions.CodeExpressionResult CreateAccessor() => new TargetAccessor(this);

    /// <summary>
    /// The indices take effect only when the context is indexed (see TargetAccessor.HasIndices).
    /// Otherwise the accessor behaves like the one from CreateAccessor.
    /// </summary>
    public override CodeExpressions.CodeExpressionResult CreateIndexedAccessor(System.CodeDom.CodeExpression[] indices) => new TargetAccessor(this, indices);
    
    /// <summary>
    /// Declares at most one field. Kinds E, d, alt and G declare nothing and do not throw. b and
    /// the kinds tested below declare a field when HasStorage() holds. Any kind outside those lists
    /// throws InvalidOperationException, even when there is no storage.
    /// </summary>
    public override void AddFieldDeclaration(System.CodeDom.CodeTypeMemberCollection members, a.CodeGenContext genContext)
    {
        // Read once per call. Every predicate below tests this same object, so the first test that
        // passes picks the branch and later tests are never reached.
        var kind = context.u();
        
        // Kind b is tested before E, d, alt and G are excluded. A kind for which b() and one of
        // those both hold therefore still gets a field here, and it also gets an assignment in
        // AddAssignmentStatement, which tests in the same order.
        if (kind.b())
        {
            if (HasStorage())
            {
                // GetTypeReference tests c, C and b first, in that order. A b kind that also
                // passes c() is declared bool, one that passes C() is declared int, and
                // GetValueExpression reads them through l() or L() to match.
                System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                // For an indexed context the element type is passed through T().i().A. The
                // declared field takes the indexed form, while GetTypeReference itself keeps
                // returning the element type that the block builders expect.
                if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                // This name must match GetFieldReference and GetIndexedFieldReference, which
                // rebuild it as "var" + R(). For R() = 12 all three give "var12". If one place
                // changes, generated reads and writes point at a field that is never declared.
                field.Name = ("var" + context.R().ToString());
                field.Type = fieldType;
                // Add appends without looking for a member of the same name. Declaring one node
                // twice, or two nodes whose R() values are equal, puts two fields with one name
                // into the collection, and the clash shows only when the generated code is
                // compiled.
                members.Add(field);
            }
        }
        else if (!kind.E() && !kind.d() && !kind.alt() && !kind.G())
        {
            // H and h share a branch; they differ only in field type (see GetTypeReference).
            if (kind.H() || kind.h())
            {
                if (HasStorage())
                {
                    // H is declared as a Block from Transact to Transact, h as a Block from
                    // Transact to F# Unit. Only AddAssignmentStatement fills this field.
                    // AddIndexedAssignment and AddSetterAssignment skip H and h without output.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.I())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.i())
            {
                if (HasStorage())
                {
                    // Kind i is declared as Stream<Arrival<FSharpMap<string, object>>> and is
                    // filled only by AddAssignmentStatement, through d.IInitialAccess.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.J())
            {
                if (HasStorage())
                {
                    // Kind J is declared as Signal<Arrival<FSharpMap<string, object>>>. Its value
                    // comes through d.IUnitAccess in AddAssignmentStatement alone.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.j())
            {
                if (HasStorage())
                {
                    // Kind j is declared as Simulation<Unit> and is written only by
                    // AddAssignmentStatement, through a d.K source.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.K())
            {
                if (HasStorage())
                {
                    // Kind K is declared F# Unit, the same type GetTypeReference gives g and p.
                    // The three share that type but read through different interfaces: d.l for K,
                    // ICollectionAccess for g and d.q for p.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.g())
            {
                if (HasStorage())
                {
                    // Here g is tested right after K, but GetTypeReference tests g only after Q. A
                    // kind that passes g() and also one of k, L, l, M, m, q, N, n, O, o or Q
                    // enters this branch yet is declared with the type of that earlier test in
                    // GetTypeReference.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.k())
            {
                if (HasStorage())
                {
                    // Kind k is declared as Lazy<Queue>, so the field holds the lazy wrapper and
                    // the value assigned to it must be that wrapper too.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.L())
            {
                if (HasStorage())
                {
                    // Kind L is declared as Lazy<Facility<FSharpMap<string, object>>> and is
                    // filled only by AddAssignmentStatement, through d.ExpressionSourceBase.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.l())
            {
                if (HasStorage())
                {
                    // Kind l is declared as Lazy<Storage>. Like the other lazy kinds, only
                    // AddAssignmentStatement writes it.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.M())
            {
                if (HasStorage())
                {
                    // Kind M is declared as Lazy<MatchChain> and is read into the field through a
                    // d.Q source.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.m())
            {
                if (HasStorage())
                {
                    // Kind m is declared as Lazy<LinkChain<FSharpMap<string, object>>> and is
                    // filled through a d.p source.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.q())
            {
                // For q the field type depends on the scalar kind inside kind.A();
                // GetTypeReference throws for a scalar kind it does not map.
                if (HasStorage())
                {
                    // If kind.A() is not a C.U, GetTypeReference throws InvalidCastException at
                    // this call, before any field is added, so the collection is left unchanged.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.N())
            {
                if (HasStorage())
                {
                    // Kind N is declared as SamplingStats<int>, not a lazy wrapper. It is one of
                    // the five non-b kinds that AddIndexedAssignment and AddSetterAssignment also
                    // write, each time from GetBaseTarget.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.n())
            {
                if (HasStorage())
                {
                    // Kind n is declared as SamplingStats<double> and is rewritten by the pass and
                    // setter emitters as well as by AddAssignmentStatement.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.O())
            {
                if (HasStorage())
                {
                    // Kind O is declared as TimingStats<int>; all three assignment emitters write
                    // it through IOffsetAccess.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.o())
            {
                if (HasStorage())
                {
                    // Kind o is declared as TimingStats<double> and is written by all three
                    // assignment emitters through IFallbackAccess.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.Q())
            {
                if (HasStorage())
                {
                    // Kind Q is declared string and is written by all three assignment emitters
                    // through IStateAccess.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.P())
            {
                // For P the field type is a name built from the module instance, not a .NET type.
                if (HasStorage())
                {
                    // If kind.A() is not a C.ModuleInstanceRef, GetTypeReference throws
                    // InvalidCastException here before any field is added.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else if (kind.p())
            {
                if (HasStorage())
                {
                    // Kind p is declared F# Unit and is filled only by AddAssignmentStatement. The
                    // pass and setter emitters let P and p through without output.
                    System.CodeDom.CodeTypeReference fieldType = GetTypeReference(genContext);
                    if (context.T().i() != null) fieldType = context.T().i().A(fieldType);
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    field.Name = ("var" + context.R().ToString());
                    field.Type = fieldType;
                    members.Add(field);
                }
            }
            else
            {
                // Reached by any kind not tested above. It throws before HasStorage() is checked,
                // so a new kind must be added here, in GetTypeReference and in every emitter that
                // dispatches on kind.
                throw new System.InvalidOperationException();
            }
        }
    }

    /// <summary>
    /// Writes a caller-supplied source straight into the field. Only kind b with a non-indexed
    /// context is accepted; any other kind or an indexed context throws. Without storage nothing is
    /// emitted and no error is raised.
    /// </summary>
    public virtual void AddAssignment(System.CodeDom.CodeStatementCollection statements, System.CodeDom.CodeExpression source)
    {
        // The kind test comes first. A kind other than b throws even on a node without storage,
        // while a b kind without storage returns quietly. The indexing test is reached only when
        // there is storage.
        if (context.u().b())
        {
            if (HasStorage())
            {
                // No indices are available here to address an element, so an indexed context
                // throws rather than writing the whole field.
                if (context.T().i() == null)
                {
                    // The source is assigned as given, with no GetValueExpression step. Its type
                    // must already be the one GetTypeReference declares for this b kind: double,
                    // or bool or int when c() or C() also holds.
                    System.CodeDom.CodeExpression target = GetFieldReference();
                    System.CodeDom.CodeExpression value = source;
                    statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
        }
        else
        {
            throw new System.InvalidOperationException();
        }
    }

    /// <summary>
    /// Fills the field from the node's own source. The kinds match AddFieldDeclaration exactly:
    /// every kind that gets a field there gets an assignment here, and the same kinds are skipped
    /// or rejected.
    /// </summary>
    public override void AddAssignmentStatement(System.CodeDom.CodeStatementCollection statements, a.CodeGenContext genContext)
    {
        // Same dispatch order as AddFieldDeclaration, so the field declared there is the field
        // written here. Calling this without first declaring the field produces an assignment to a
        // name the generated class lacks, unless that name is declared some other way.
        var kind = context.u();
        
        if (kind.b())
        {
            if (HasStorage())
            {
                System.CodeDom.CodeExpression target;
                System.CodeDom.CodeExpression value;
                
                // Non-indexed path: one statement, appended at the end of statements. For R() = 5
                // it is written as this.var5 = value.
                if (context.T().i() == null)
                {
                    target = GetFieldReference();
                    // Kind b reads through GetSourceTarget, which honours context.ac(); every
                    // other kind below always reads expression.A(). Each cast must name the
                    // interface whose GetValueExpression overload accepts the kind. A source not
                    // implementing it fails with InvalidCastException during generation.
                    value = GetValueExpression((d.CodeEmitterBase)(GetSourceTarget()));
                    statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                }
                else
                {
                    // The block is built from the field reference and element type, and its B()
                    // supplies the indices. The assignment is placed in block.a() before block.A()
                    // is handed to AddRange, so what is appended already contains it.
                    a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                    // B() is called once, and the same array feeds GetIndexedFieldReference and
                    // GetIndexedSourceTarget, so both sides of the assignment address one element.
                    System.CodeDom.CodeExpression[] indices = block.B();
                    System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                    // GetIndexedSourceTarget applies the ac() choice with the block's indices, so
                    // the b kind reads element by element from either the expression or aD().Z().
                    System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.CodeEmitterBase)(GetIndexedSourceTarget(indices)));
                    block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                    // AddRange appends the statements from block.A() after whatever statements
                    // already holds, so earlier assignments in the collection come first in the
                    // generated code.
                    statements.AddRange(block.A());
                }
            }
        }
        else if (!kind.E() && !kind.d() && !kind.alt() && !kind.G())
        {
            if (kind.H() || kind.h())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // H and h values come through d.ILengthAccess, whose overload accepts only
                        // these two kinds.
                        value = GetValueExpression((d.ILengthAccess)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        // Indexed H and h read expression.A(indices) directly rather than through
                        // GetIndexedSourceTarget, so ac() affects no kind except b.
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.ILengthAccess)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.I())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        value = GetValueExpression((d.O)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.O)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.i())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // In the indexed arm, expression.A(indices) must also implement
                        // d.IInitialAccess, or the cast throws during generation even though the
                        // plain form works.
                        value = GetValueExpression((d.IInitialAccess)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IInitialAccess)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.J())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // J reads through d.IUnitAccess both for the plain field and for each
                        // element. The two sources come from A() and A(indices) of the same
                        // expression.
                        value = GetValueExpression((d.IUnitAccess)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IUnitAccess)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.j())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // The d.K overload calls a parameterless A() on the source. It is a member
                        // of the source interface, separate from the expression's A() and
                        // A(indices) that produce the source.
                        value = GetValueExpression((d.K)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.K)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.K())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // K reads b() on a d.l source. This lowercase b() is a member of the
                        // source and has nothing to do with the kind test b() above.
                        value = GetValueExpression((d.l)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.l)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.g())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // A kind that reaches this branch because g() holds still gets its
                        // declared type from GetTypeReference's later test order, as noted at the
                        // declaration.
                        value = GetValueExpression((d.ICollectionAccess)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.ICollectionAccess)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.k())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // The value read from d.r is assigned to the Lazy<Queue> field, so the
                        // source's h() has to produce the lazy wrapper, not the queue itself.
                        value = GetValueExpression((d.r)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.r)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.L())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // L reads D() from an ExpressionSourceBase source. On a TargetAccessor,
                        // D() returns the field reference, while d() forwards to the target.
                        value = GetValueExpression((d.ExpressionSourceBase)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.ExpressionSourceBase)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.l())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // For the generated assignment to compile, the declared field and the
                        // value read from d.u must both be Lazy<Storage>.
                        value = GetValueExpression((d.u)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.u)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.M())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // The right-hand side is whatever expression the source's G() returns.
                        // This method does not check it against the declared Lazy<MatchChain>
                        // type.
                        value = GetValueExpression((d.Q)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.Q)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.m())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // As in every branch, nothing checks the returned expression against the
                        // declared field type; a mismatch shows only when the generated code is
                        // compiled.
                        value = GetValueExpression((d.p)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.p)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.q())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // q reads through d.s. The field type for q varies with the inner scalar
                        // kind, while the read member does not.
                        value = GetValueExpression((d.s)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.s)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.N())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // N is written here and again by AddIndexedAssignment and
                        // AddSetterAssignment. This method reads expression.A(), the other two
                        // read GetBaseTarget(), and the results agree unless a derived node
                        // overrides GetBaseTarget.
                        value = GetValueExpression((d.IBoundAccess)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IBoundAccess)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.n())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // The IMemberAccess overload also serves the pass and setter emitters, so
                        // all three produce the same right-hand side while GetBaseTarget is not
                        // overridden.
                        value = GetValueExpression((d.IMemberAccess)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IMemberAccess)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.O())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // In the indexed arm the block comes from T().i().a(field, type), whereas
                        // the pass and setter emitters use the argument-free F() block for the
                        // same kind.
                        value = GetValueExpression((d.IOffsetAccess)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IOffsetAccess)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.o())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // o reads through IFallbackAccess. The same overload is used later by the
                        // pass and setter emitters, fed from GetBaseTarget.
                        value = GetValueExpression((d.IFallbackAccess)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IFallbackAccess)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.Q())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // Q reads through IStateAccess. On a TargetAccessor source that read tests
                        // a differently named scalar predicate, so member names and kind letters
                        // do not line up.
                        value = GetValueExpression((d.IStateAccess)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IStateAccess)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.P())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // P reads through d.IRawValue; the value's type is the module-named type
                        // declared for the field.
                        value = GetValueExpression((d.IRawValue)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IRawValue)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.p())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        // Like P, p is written only here; the pass and setter emitters skip both
                        // without output.
                        value = GetValueExpression((d.q)(expression.A()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().a(GetFieldReference(), GetTypeReference(genContext));
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.q)(expression.A(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else
            {
                // Reached only by kinds outside every list above that are also not E, d, alt or G,
                // which skip silently. It matches the throw in AddFieldDeclaration, so any kind
                // accepted for declaration is accepted here too.
                throw new System.InvalidOperationException();
            }
        }
    }

    /// <summary>
    /// Reassigns the field from GetBaseTarget on the given pass. Kinds with D() set are written
    /// only on pass 0; others are written on every pass. For example, pass 2 with D() true emits
    /// nothing, while pass 2 with D() false emits the same assignment as pass 0. Only b, N, n, O, o
    /// and Q are written. P, p and the kinds in the long exclusion list are skipped silently, and
    /// any other kind throws.
    /// </summary>
    public override void AddIndexedAssignment(System.CodeDom.CodeStatementCollection statements, a.CodeGenContext genContext, int pass)
    {
        // Same test order as AddSetterAssignment. The only difference between the two is the pass
        // condition, so on pass 0 they emit identical statements.
        var kind = context.u();

        if (kind.b())
        {
            // The pass rule and the storage check must both hold; the condition is repeated in
            // each written branch below.
            if (HasStorage() && (pass == 0 || !kind.D()))
            {
                System.CodeDom.CodeExpression target;
                System.CodeDom.CodeExpression value;
                
                if (context.T().i() == null)
                {
                    target = GetFieldReference();
                    // GetBaseTarget ignores ac(), so unlike AddAssignmentStatement the b kind here
                    // reads the wrapped expression's A() unless a derived node overrides
                    // GetBaseTarget.
                    value = GetValueExpression((d.CodeEmitterBase)(GetBaseTarget()));
                    statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                }
                else
                {
                    // Unlike AddAssignmentStatement, the block comes from T().i().F() with no
                    // field reference or element type. Its indices still address the field through
                    // GetIndexedFieldReference.
                    a.c block = context.T().i().F();
                    // F() takes no arguments, so the block it returns is not given this node's
                    // field or element type. The indices array from B() is the only link between
                    // the block and GetIndexedFieldReference.
                    System.CodeDom.CodeExpression[] indices = block.B();
                    System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                    System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.CodeEmitterBase)(GetIndexedBaseTarget(indices)));
                    block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                    statements.AddRange(block.A());
                }
            }
        }
        else if (!kind.E() && !kind.d() && !kind.alt() && !kind.G() && !kind.H() && !kind.h() && !kind.I() && !kind.i() && !kind.J() && !kind.j() && !kind.K() && !kind.k() && !kind.L() && !kind.l() && !kind.M() && !kind.m() && !kind.q() && !kind.g())
        {
            if (kind.N())
            {
                // pass == 0 is checked before kind.D(), so D() is not even evaluated on pass 0. A
                // negative or large pass behaves like any non-zero pass.
                if (HasStorage() && (pass == 0 || !kind.D()))
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        value = GetValueExpression((d.IBoundAccess)(GetBaseTarget()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().F();
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IBoundAccess)(GetIndexedBaseTarget(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.n())
            {
                if (HasStorage() && (pass == 0 || !kind.D()))
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        value = GetValueExpression((d.IMemberAccess)(GetBaseTarget()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().F();
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IMemberAccess)(GetIndexedBaseTarget(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.O())
            {
                if (HasStorage() && (pass == 0 || !kind.D()))
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        value = GetValueExpression((d.IOffsetAccess)(GetBaseTarget()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().F();
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IOffsetAccess)(GetIndexedBaseTarget(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.o())
            {
                if (HasStorage() && (pass == 0 || !kind.D()))
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        value = GetValueExpression((d.IFallbackAccess)(GetBaseTarget()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().F();
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IFallbackAccess)(GetIndexedBaseTarget(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.Q())
            {
                if (HasStorage() && (pass == 0 || !kind.D()))
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        value = GetValueExpression((d.IStateAccess)(GetBaseTarget()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().F();
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IStateAccess)(GetIndexedBaseTarget(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (!kind.P() && !kind.p())
            {
                // P and p fall through here without emitting or throwing. Every kind reaching this
                // point that is not one of them throws.
                throw new System.InvalidOperationException();
            }
        }
    }

    /// <summary>
    /// Same contract as AddAssignment: kind b only, non-indexed only, and nothing emitted without
    /// storage.
    /// </summary>
    public virtual void AddDirectAssignment(System.CodeDom.CodeStatementCollection statements, System.CodeDom.CodeExpression source)
    {
        // Produces the same statement as AddAssignment for the same arguments. Both test kind,
        // then storage, then indexing, and both throw on an indexed context rather than addressing
        // an element.
        if (context.u().b())
        {
            if (HasStorage())
            {
                if (context.T().i() == null)
                {
                    System.CodeDom.CodeExpression target = GetFieldReference();
                    System.CodeDom.CodeExpression value = source;
                    statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
        }
        else
        {
            throw new System.InvalidOperationException();
        }
    }

    /// <summary>
    /// Same kind handling as AddIndexedAssignment without the pass rule, so every call emits an
    /// assignment for the written kinds.
    /// </summary>
    public override void AddSetterAssignment(System.CodeDom.CodeStatementCollection statements, a.CodeGenContext genContext)
    {
        // There is no pass argument: each call with storage adds another assignment, so calling it
        // twice for one node writes the field twice in the generated code.
        var kind = context.u();
        
        if (kind.b())
        {
            if (HasStorage())
            {
                System.CodeDom.CodeExpression target;
                System.CodeDom.CodeExpression value;
                
                if (context.T().i() == null)
                {
                    target = GetFieldReference();
                    // Reads GetBaseTarget as AddIndexedAssignment does, so ac() plays no part in
                    // setter output for kind b.
                    value = GetValueExpression((d.CodeEmitterBase)(GetBaseTarget()));
                    statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                }
                else
                {
                    // Uses the F() block, as AddIndexedAssignment does, not the field-and-type
                    // block of AddAssignmentStatement.
                    a.c block = context.T().i().F();
                    System.CodeDom.CodeExpression[] indices = block.B();
                    System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                    System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.CodeEmitterBase)(GetIndexedBaseTarget(indices)));
                    block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                    statements.AddRange(block.A());
                }
            }
        }
        else if (!kind.E() && !kind.d() && !kind.alt() && !kind.G() && !kind.H() && !kind.h() && !kind.I() && !kind.i() && !kind.J() && !kind.j() && !kind.K() && !kind.k() && !kind.L() && !kind.l() && !kind.M() && !kind.m() && !kind.q() && !kind.g())
        {
            // The same five written kinds as AddIndexedAssignment, through the same
            // GetValueExpression overloads and the same F() block when indexed.
            if (kind.N())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        value = GetValueExpression((d.IBoundAccess)(GetBaseTarget()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().F();
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IBoundAccess)(GetIndexedBaseTarget(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.n())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        value = GetValueExpression((d.IMemberAccess)(GetBaseTarget()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().F();
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IMemberAccess)(GetIndexedBaseTarget(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.O())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        value = GetValueExpression((d.IOffsetAccess)(GetBaseTarget()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().F();
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IOffsetAccess)(GetIndexedBaseTarget(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.o())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        value = GetValueExpression((d.IFallbackAccess)(GetBaseTarget()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().F();
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IFallbackAccess)(GetIndexedBaseTarget(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (kind.Q())
            {
                if (HasStorage())
                {
                    System.CodeDom.CodeExpression target;
                    System.CodeDom.CodeExpression value;
                    
                    if (context.T().i() == null)
                    {
                        target = GetFieldReference();
                        value = GetValueExpression((d.IStateAccess)(GetBaseTarget()));
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        a.c block = context.T().i().F();
                        System.CodeDom.CodeExpression[] indices = block.B();
                        System.CodeDom.CodeExpression indexedTarget = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression indexedValue = GetValueExpression((d.IStateAccess)(GetIndexedBaseTarget(indices)));
                        block.a().Add(new System.CodeDom.CodeAssignStatement(indexedTarget, indexedValue));
                        statements.AddRange(block.A());
                    }
                }
            }
            else if (!kind.P() && !kind.p())
            {
                // As in AddIndexedAssignment, P and p pass silently and any other remaining kind
                // throws.
                throw new System.InvalidOperationException();
            }
        }
    }

    /// <summary>
    /// Adds the statements T().i().a produces for the field. Only indexed contexts with storage
    /// contribute; non-indexed or storageless nodes and excluded kinds add nothing. A kind outside
    /// every list throws.
    /// </summary>
    public override void AddCompoundStatements(System.CodeDom.CodeStatementCollection statements, a.CodeGenContext genContext)
    {
        // Every accepted kind does the same thing here; the branches differ only in which kinds
        // reach them. The final throw keeps the accepted set equal to AddFieldDeclaration's,
        // though q and g are tested in a different order.
        var kind = context.u();
        
        if (kind.b())
        {
            // Without an indexed context nothing is added, even with storage, so a non-indexed
            // field gets no statements here.
            if (HasStorage() && context.T().i() != null)
            {
                // The one-argument T().i().a takes only the field reference and its result goes
                // straight to AddRange. It differs from the two-argument a(field, type) in
                // AddAssignmentStatement, which returns an a.c block.
                statements.AddRange(context.T().i().a(GetFieldReference()));
            }
        }
        else if (!kind.E() && !kind.d() && !kind.alt() && !kind.G())
        {
            if (kind.H() || kind.h())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.I())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.i())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.J())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.j())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.K())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.k())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.L())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.l())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.M())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.m())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.q())
            {
                // GetTypeReference is not called here, so the C.U cast made for a q field's type
                // is not repeated. A q kind whose A() is not a C.U still passes this method.
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.g())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.N())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.n())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.O())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.o())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.Q())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.P())
            {
                // P also skips the C.ModuleInstanceRef cast here, since no type is built; only the
                // declaration and the assignment depend on it.
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else if (kind.p())
            {
                if (HasStorage() && context.T().i() != null)
                {
                    statements.AddRange(context.T().i().a(GetFieldReference()));
                }
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
    }

    /// <summary>
    /// Delegates to the expression, so two nodes wrapping equal expressions print alike even when
    /// their contexts give different field names.
    /// </summary>
    public override string ToString() => expression.ToString();

    /// <summary>
    /// Returns the expression field even when GetSourceTarget reads from context.aD().Z() instead.
    /// </summary>
    public override C.Expression GetSourceNode() => expression;

    /// <summary>
    /// Must build the same "var" + R() name as AddFieldDeclaration.
    /// </summary>
    private System.CodeDom.CodeExpression GetFieldReference()
    {
        // Example: R() returning 3 gives this.var3. The this qualifier matches the field
        // AddFieldDeclaration adds, which is given no Static attribute.
        return new System.CodeDom.CodeFieldReferenceExpression(new System.CodeDom.CodeThisReferenceExpression(), "var" + context.R().ToString());
    }

    /// <summary>
    /// Precondition: an indexed context. T().i() is dereferenced without a null check, and indices
    /// must come from the same block as the statement that uses them.
    /// </summary>
    private System.CodeDom.CodeExpression GetIndexedFieldReference(System.CodeDom.CodeExpression[] indices)
    {
        // Built like GetFieldReference, then handed with the indices to T().i().A, which decides
        // the shape of the indexed expression. This two-argument A is not the one-argument A used
        // for the field type.
        System.CodeDom.CodeExpression field = new System.CodeDom.CodeFieldReferenceExpression(new System.CodeDom.CodeThisReferenceExpression(), "var" + context.R().ToString());
        return context.T().i().A(indices, field);
    }

    /// <summary>
    /// Tests c, C, b in the same order as GetTypeReference, so a kind passing more than one test
    /// reads through the member that matches its declared field type. Kind c reads through l(), C
    /// through L() and b through k(); any other kind throws.
    /// </summary>
    private System.CodeDom.CodeExpression GetValueExpression(d.CodeEmitterBase source)
    {
        // The kind is read when this runs rather than passed in, so it reflects the context at the
        // moment the assignment is built.
        var kind = context.u();

        // Worked case: a kind with b() and C() true but c() false returns source.L(), and
        // GetTypeReference declares it int. With only b() true it returns source.k() and is
        // declared double.
        if (kind.c()) return source.l();
        else if (kind.C()) return source.L();
        else if (kind.b()) return source.k();
        else throw new System.InvalidOperationException();
    }

    /// <summary>
    /// Each overload from here accepts exactly one kind (two for this one) and throws for any
    /// other. A cast at the call site that disagrees with the kind therefore surfaces as
    /// InvalidOperationException, not a read through the wrong member.
    /// </summary>
    private System.CodeDom.CodeExpression GetValueExpression(d.ILengthAccess source)
    {
        var kind = context.u();

        // Overload resolution picks this method by the static type of the cast at the call site,
        // not by the source's runtime type, which is why every call site casts explicitly.
        if (kind.H() || kind.h()) return source.B();
        else throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.O source)
    {
        // A conditional with a throw arm: E() is not called unless the kind is I. A TargetAccessor
        // answers E() with its field reference for scalar kind J().
        return (context.u().I()) ? source.E() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.IInitialAccess source)
    {
        // A TargetAccessor answers n() with its field reference only when the scalar kind passes
        // j().
        return (context.u().i()) ? source.n() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.IUnitAccess source)
    {
        // On a TargetAccessor, M() returns the reference for scalar kind K() and throws otherwise.
        return (context.u().J()) ? source.M() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.K source)
    {
        // A TargetAccessor answers this parameterless A() for scalar kind k(); its A(items) and
        // A(subscripts) are separate members.
        return (context.u().j()) ? source.A() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.l source)
    {
        // A TargetAccessor returns its reference from b() when the scalar kind passes L().
        return (context.u().K()) ? source.b() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.ICollectionAccess source)
    {
        // A TargetAccessor answers o() with its reference for scalar kind h().
        return (context.u().g()) ? source.o() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.r source)
    {
        // A TargetAccessor answers h() with its reference for scalar kind l().
        return (context.u().k()) ? source.h() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.ExpressionSourceBase source)
    {
        // On a TargetAccessor, D() returns the reference for scalar kind aqn(); the d() that
        // shares that test forwards instead.
        return (context.u().L()) ? source.D() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.u source)
    {
        // A TargetAccessor maps m() to its reference for scalar kind m(), while N() on the same
        // interface forwards to the target.
        return (context.u().l()) ? source.m() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.Q source)
    {
        // A TargetAccessor returns its reference from G() for scalar kind N().
        return (context.u().M()) ? source.G() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.p source)
    {
        // A TargetAccessor answers f() with its reference for scalar kind n().
        return (context.u().m()) ? source.f() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.s source)
    {
        // q reads J(). On a TargetAccessor source J() returns the field reference for scalar kind
        // r(), while j() forwards.
        return (context.u().q()) ? source.J() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.IBoundAccess source)
    {
        // A TargetAccessor answers e() with its reference for scalar kind O().
        return (context.u().N()) ? source.e() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.IMemberAccess source)
    {
        // A TargetAccessor answers C() with its reference for scalar kind o().
        return (context.u().n()) ? source.C() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.IOffsetAccess source)
    {
        // A TargetAccessor answers F() with its reference for scalar kind P().
        return (context.u().O()) ? source.F() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.IFallbackAccess source)
    {
        // A TargetAccessor answers c() with its reference for scalar kind p().
        return (context.u().o()) ? source.c() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.IStateAccess source)
    {
        // A TargetAccessor answers O() with its reference for scalar kind R().
        return (context.u().Q()) ? source.O() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.IRawValue source)
    {
        // A TargetAccessor answers H() with its reference for scalar kind Q().
        return (context.u().P()) ? source.H() : throw new System.InvalidOperationException();
    }

    private System.CodeDom.CodeExpression GetValueExpression(d.q source)
    {
        // A TargetAccessor answers g() with its reference for scalar kind q().
        return (context.u().p()) ? source.g() : throw new System.InvalidOperationException();
    }

    /// <summary>
    /// Declared element type per kind. Where a kind could pass more than one test the first one
    /// wins, so c (bool) must stay before C (int) and C before b (double), matching
    /// GetValueExpression. K, g and p all map to F# Unit. Queue, facility, storage, match chain,
    /// link chain and the q references are System.Lazy wrappers, so the field holds the wrapper
    /// rather than the object.
    /// </summary>
    private System.CodeDom.CodeTypeReference GetTypeReference(a.CodeGenContext genContext)
    {
        // g is tested here after Q, but right after K in the emitters. The first test that passes
        // decides the declared type.
        var kind = context.u();

        // c, C and b are tested first. The emitters take this path for c or C only when b() also
        // holds, so c and C change the type of a b field rather than naming kinds of their own.
        if (kind.c()) return new System.CodeDom.CodeTypeReference(typeof(bool));
        else if (kind.C()) return new System.CodeDom.CodeTypeReference(typeof(int));
        else if (kind.b()) return new System.CodeDom.CodeTypeReference(typeof(double));
        else if (kind.H()) return new System.CodeDom.CodeTypeReference(typeof(Block<Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>));
        else if (kind.h()) return new System.CodeDom.CodeTypeReference(typeof(Block<Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>));
        else if (kind.I()) return new System.CodeDom.CodeTypeReference(typeof(GeneratorBlock<Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>));
        else if (kind.i()) return new System.CodeDom.CodeTypeReference(typeof(Stream<Simulation.Qualeto.Arrival<FSharpMap<string, object>>>));
        else if (kind.J()) return new System.CodeDom.CodeTypeReference(typeof(Signal<Simulation.Qualeto.Arrival<FSharpMap<string, object>>>));
        else if (kind.j()) return new System.CodeDom.CodeTypeReference(typeof(Simulation.Qualeto.Simulation<Microsoft.FSharp.Core.Unit>));
        else if (kind.K()) return new System.CodeDom.CodeTypeReference(typeof(Microsoft.FSharp.Core.Unit));
        else if (kind.k()) return new System.CodeDom.CodeTypeReference(typeof(Lazy<Simulation.Qualeto.Blocks.Queue>));
        else if (kind.L()) return new System.CodeDom.CodeTypeReference(typeof(Lazy<Simulation.Qualeto.Blocks.Facility<FSharpMap<string, object>>>));
        else if (kind.l()) return new System.CodeDom.CodeTypeReference(typeof(Lazy<Simulation.Qualeto.Blocks.Storage>));
        else if (kind.M()) return new System.CodeDom.CodeTypeReference(typeof(Lazy<Simulation.Qualeto.Blocks.MatchChain>));
        else if (kind.m()) return new System.CodeDom.CodeTypeReference(typeof(Lazy<Simulation.Qualeto.Blocks.LinkChain<FSharpMap<string, object>>>));
        else if (kind.q())
        {
            // The cast throws InvalidCastException when kind.A() is not a C.U. The scalar kind it
            // yields picks one of six Ref payloads (int, double, or sampling or timing statistics
            // of either), and anything else throws.
            var refKind = ((C.U)(kind.A())).B();
            // The tests run in the listed order, so a scalar kind passing two of them takes the
            // first one's type.
            if (global::ExpressionSemantics.ScalarKind.b(refKind)) return new System.CodeDom.CodeTypeReference(typeof(Lazy<Simulation.Qualeto.Ref<int>>));
            else if (global::ExpressionSemantics.ScalarKind.B(refKind)) return new System.CodeDom.CodeTypeReference(typeof(Lazy<Simulation.Qualeto.Ref<double>>));
            else if (global::ExpressionSemantics.ScalarKind.N(refKind)) return new System.CodeDom.CodeTypeReference(typeof(Lazy<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>>));
            else if (global::ExpressionSemantics.ScalarKind.n(refKind)) return new System.CodeDom.CodeTypeReference(typeof(Lazy<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>>));
            else if (global::ExpressionSemantics.ScalarKind.O(refKind)) return new System.CodeDom.CodeTypeReference(typeof(Lazy<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>>));
            else if (global::ExpressionSemantics.ScalarKind.o(refKind)) return new System.CodeDom.CodeTypeReference(typeof(Lazy<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>>));
            else throw new System.InvalidOperationException();
        }
        else if (kind.N()) return new System.CodeDom.CodeTypeReference(typeof(Simulation.Qualeto.SamplingStats<int>));
        else if (kind.n()) return new System.CodeDom.CodeTypeReference(typeof(Simulation.Qualeto.SamplingStats<double>));
        else if (kind.O()) return new System.CodeDom.CodeTypeReference(typeof(Simulation.Qualeto.TimingStats<int>));
        else if (kind.o()) return new System.CodeDom.CodeTypeReference(typeof(Simulation.Qualeto.TimingStats<double>));
        else if (kind.Q()) return new System.CodeDom.CodeTypeReference(typeof(string));
        else if (kind.g()) return new System.CodeDom.CodeTypeReference(typeof(Microsoft.FSharp.Core.Unit));
        else if (kind.P())
        {
            // The type is given by name: the module instance's name joined with the string from
            // B.E.a(genContext). CodeDom writes the name as given, so a wrong name shows up only
            // when the generated code is compiled.
            if (!((C.ModuleInstanceRef)(kind.A())).B().b()) return new System.CodeDom.CodeTypeReference(((C.ModuleInstanceRef)(kind.A())).B().A().a() + global::B.E.a(genContext));
            else return new System.CodeDom.CodeTypeReference(((C.ModuleInstanceRef)(kind.A())).B().A().a() + global::B.E.a(genContext));
        }
        else if (kind.p()) return new System.CodeDom.CodeTypeReference(typeof(Microsoft.FSharp.Core.Unit));
        else throw new System.InvalidOperationException();
    }

    /// <summary>
    /// Returns the kind only for a non-indexed context, and GetIndexedKind is its mirror.
    /// TargetAccessor.GetKind picks between them by HasIndices, so an accessor from CreateAccessor
    /// on an indexed context throws here instead of reading a wrong shape.
    /// </summary>
    private ExpressionSemantics.ScalarKind GetDirectKind()
    {
        // context.u().A() is evaluated before the indexing check, so it runs even when the method
        // then throws.
        var scalarKind = context.u().A();
        if (context.T().i() == null) return scalarKind;
        else throw new System.InvalidOperationException();
    }

    private ExpressionSemantics.ScalarKind GetIndexedKind()
    {
        var scalarKind = context.u().A();
        // Reached from GetKind only when HasIndices holds, which already requires a non-null
        // T().i(), so this throw cannot fire on that path.
        if (context.T().i() != null) return scalarKind;
        else throw new System.InvalidOperationException();
    }

    /// <summary>
    /// Storage exists only when context.T().h() equals A.v.a. Every declaration and assignment is
    /// gated on it, so with any other value the node emits nothing, apart from the throws for
    /// unlisted kinds.
    /// </summary>
    private bool HasStorage() => context.T().h() == global::A.v.a;
    
    /// <summary>
    /// Accessor over this node's field or source. It implements every interface that the
    /// GetValueExpression casts use. Each member checks the kind, then returns the field reference,
    /// forwards to the target, or throws InvalidOperationException.
    /// </summary>
    protected class TargetAccessor : d.CodeEmitterBase, CodeExpressions.CodeExpressionResult, d.IArrayAccess, CodeGeneration.T, CodeGeneration.S, d.ICountAccess, d.IScalarAccess, CodeGeneration.ExpressionBase2, d.ILengthAccess, d.O, d.IInitialAccess, d.IUnitAccess, d.K, d.l, d.ICollectionAccess, d.r, d.ExpressionSourceBase, d.u, d.IBoundAccess, d.IMemberAccess, d.IStateAccess, d.IOffsetAccess, d.IFallbackAccess, d.Q, d.s, d.IRawValue, d.q, d.IIndexedAccess, d.T, d.p
    {
        /// <summary>
        /// Every read goes back through owner.context, so the result depends on the context at read
        /// time, not when the accessor was made.
        /// </summary>
        private Constant owner;
        /// <summary>
        /// Stored as given and used for both the reference and the target. Non-null indices count
        /// only while the owner's context is indexed.
        /// </summary>
        private System.CodeDom.CodeExpression[] indices;

        /// <summary>
        /// Chains to the two-argument constructor with null indices, so HasIndices is false for
        /// this accessor whatever the context.
        /// </summary>
        public TargetAccessor(Constant owner)
            : this(owner, null)
        {
        }

        public TargetAccessor(Constant owner, System.CodeDom.CodeExpression[] indices)
        {
            this.owner = owner;
            this.indices = indices;
        }

        /// <summary>
        /// Both conditions are needed. Indices given to a non-indexed context are ignored, and the
        /// accessor reads the plain field. An accessor made without indices on an indexed context
        /// goes the direct way, and every kind-based read then throws in GetDirectKind.
        /// </summary>
        private bool HasIndices() => indices != null && owner.context.T().i() != null;

        /// <summary>
        /// The same storage test the owner's emitters use. Among accessor members only k, L, l and
        /// B consult it.
        /// </summary>
        private bool IsStored() => owner.HasStorage();

        private ExpressionSemantics.ScalarKind GetKind()
        {
            // Trace: no indices on a non-indexed context gives the direct kind. Indices on an
            // indexed context give the indexed kind. Indices on a non-indexed context also give
            // the direct kind. No indices on an indexed context throw in GetDirectKind.
            return (!HasIndices()) ? owner.GetDirectKind() : owner.GetIndexedKind();
        }

        /// <summary>
        /// Direct or indexed source, decided by the same HasIndices rule as the kind and the
        /// reference, so all three always agree.
        /// </summary>
        private CodeExpressions.CodeExpressionResult GetTarget()
        {
            // Fetched anew on each call, so a derived owner's GetBaseTarget override is seen by
            // every read.
            return (!HasIndices()) ? owner.GetBaseTarget() : owner.GetIndexedBaseTarget(indices);
        }

        private System.CodeDom.CodeExpression GetReference()
        {
            return (!HasIndices()) ? owner.GetFieldReference() : owner.GetIndexedFieldReference(indices);
        }

        /// <summary>
        /// K() tests neither kind nor storage and skips GetKind. Unlike the other members it does
        /// not throw on an indexed context without indices; it then yields the plain field
        /// reference.
        /// </summary>
        public virtual System.CodeDom.CodeExpression K() => GetReference();

        /// <summary>
        /// k, L and l form a triangle. Each returns the raw reference for one kind (C, c and D
        /// respectively) and otherwise wraps the member that returns the raw reference for that
        /// kind, so the recursion is always one level deep. For example, kind c gives k() =
        /// CodeFactory.A(L()) = CodeFactory.A(field reference). Changing which kind a member
        /// returns raw can make the three call each other without end.
        /// </summary>
        public virtual System.CodeDom.CodeExpression k()
        {
            // All three members test D, then c, then C. A kind passing several tests is therefore
            // treated as D throughout, and the recursion still ends after one call.
            ExpressionSemantics.ScalarKind kind = GetKind();
            
            if (IsStored())
            {
                // Kind D: l() returns the reference, so k() = CodeFactory.A(reference).
                if (kind.D()) return global::B.CodeFactory.A(l());
                else if (kind.c()) return global::B.CodeFactory.A(L());
                else if (kind.C()) return GetReference();
                else throw new System.InvalidOperationException();
            }
            else
            {
                // Without storage, only kind C is forwarded to the target's own k(). Kinds c and D
                // throw here even though they are accepted when stored.
                if (kind.C()) return ((d.CodeEmitterBase)((CodeExpressions.CodeExpressionResult)(GetTarget()))).k();
                else throw new System.InvalidOperationException();
            }
        }

        public virtual System.CodeDom.CodeExpression L()
        {
            ExpressionSemantics.ScalarKind kind = GetKind();
            
            if (IsStored())
            {
                // Kind C reaches the last stored arm: k() returns the reference, giving
                // CodeFactory.a(reference).
                if (kind.D()) return global::B.CodeFactory.a(l());
                else if (kind.c()) return GetReference();
                else if (kind.C()) return global::B.CodeFactory.a(k());
                else throw new System.InvalidOperationException();
            }
            else
            {
                // An unstored C forwards to the target's L(), which reads the wrapped expression's
                // source rather than any field.
                if (kind.C()) return ((d.CodeEmitterBase)((CodeExpressions.CodeExpressionResult)(GetTarget()))).L();
                else throw new System.InvalidOperationException();
            }
        }

        public virtual System.CodeDom.CodeExpression l()
        {
            ExpressionSemantics.ScalarKind kind = GetKind();
            
            if (IsStored())
            {
                // Kind c: L() returns the reference, so l() = CodeFactory.B(reference). Kind C
                // likewise gives CodeFactory.B(reference) through k().
                if (kind.D()) return GetReference();
                else if (kind.c()) return global::B.CodeFactory.B(L());
                else if (kind.C()) return global::B.CodeFactory.B(k());
                else throw new System.InvalidOperationException();
            }
            else
            {
                if (kind.C()) return ((d.CodeEmitterBase)((CodeExpressions.CodeExpressionResult)(GetTarget()))).l();
                else throw new System.InvalidOperationException();
            }
        }

        /// <summary>
        /// Forwarding members check the kind but not storage. They always read the target, never
        /// the field.
        /// </summary>
        public virtual System.CodeDom.CodeExpression R()
        {
            return (GetKind().f()) ? ((CodeGeneration.S)(GetTarget())).R() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression B(bool flag)
        {
            return (GetKind().f()) ? ((CodeGeneration.S)(GetTarget())).B(flag) : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression I()
        {
            // I, A(flag), i and a(flag) share the G() test and the d.ICountAccess cast. A target
            // lacking that interface throws InvalidCastException rather than
            // InvalidOperationException.
            return (GetKind().G()) ? ((d.ICountAccess)(GetTarget())).I() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression A(bool flag)
        {
            return (GetKind().G()) ? ((d.ICountAccess)(GetTarget())).A(flag) : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression i()
        {
            return (GetKind().G()) ? ((d.ICountAccess)(GetTarget())).i() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression a(bool flag)
        {
            return (GetKind().G()) ? ((d.ICountAccess)(GetTarget())).a(flag) : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression S()
        {
            // S and s share the e() test and cast the target to CodeGeneration.T.
            return (GetKind().e()) ? ((CodeGeneration.T)(GetTarget())).S() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression s()
        {
            return (GetKind().e()) ? ((CodeGeneration.T)(GetTarget())).s() : throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Kind E is skipped by every field and assignment emitter, so this member can only
        /// forward; it never returns a field reference.
        /// </summary>
        public virtual System.CodeDom.CodeExpression A(d.CodeEmitterBase[] items)
        {
            return (GetKind().E()) ? ((d.IArrayAccess)((CodeExpressions.CodeExpressionResult)(GetTarget()))).A(items) : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression a()
        {
            // a() and A(subscripts) both test g() but cast to different interfaces,
            // d.IIndexedAccess and d.IScalarAccess, so the target needs whichever one the caller
            // uses.
            return (GetKind().g()) ? ((d.IIndexedAccess)((CodeExpressions.CodeExpressionResult)(GetTarget()))).a() : throw new System.InvalidOperationException();
        }

        public virtual CodeExpressions.CodeExpressionResult A(System.CodeDom.CodeExpression[] subscripts)
        {
            // Returns a CodeExpressionResult rather than a CodeExpression, so the caller gets
            // another result object to read from.
            return (GetKind().g()) ? ((d.IScalarAccess)(GetTarget())).A(subscripts) : throw new System.InvalidOperationException();
        }

        public virtual CodeExpressions.CodeExpressionResult P()
        {
            // These four test the kind's runtime type rather than a predicate on it.
            return (GetKind() is global::C.q) ? ((CodeGeneration.ExpressionBase2)(GetTarget())).P() : throw new System.InvalidOperationException();
        }

        public virtual CodeExpressions.CodeExpressionResult p()
        {
            return (GetKind() is global::C.q) ? ((CodeGeneration.ExpressionBase2)(GetTarget())).p() : throw new System.InvalidOperationException();
        }

        public virtual CodeExpressions.CodeExpressionResult Q()
        {
            return (GetKind() is global::C.q) ? ((CodeGeneration.ExpressionBase2)(GetTarget())).Q() : throw new System.InvalidOperationException();
        }

        public virtual CodeExpressions.CodeExpressionResult q()
        {
            return (GetKind() is global::C.q) ? ((CodeGeneration.ExpressionBase2)(GetTarget())).q() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression B()
        {
            var kind = GetKind();
            
            if (IsStored())
            {
                if (kind.I() || kind.i()) return GetReference();
                throw new System.InvalidOperationException();
            }
            else
            {
                if (kind.I() || kind.i()) return ((d.ILengthAccess)((CodeExpressions.CodeExpressionResult)(GetTarget()))).B();
                else throw new System.InvalidOperationException();
            }
        }

        /// <summary>
        /// From here on, each member returns the field reference for exactly one kind and throws
        /// otherwise. None of them consults IsStored(), and the field they name is declared only
        /// when HasStorage() holds.
        /// </summary>
        public virtual System.CodeDom.CodeExpression E()
        {
            return (GetKind().J()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression n()
        {
            // Member names and scalar-kind tests do not match by letter: n() tests j(), M() tests
            // K(), A() tests k() and g() tests q(). Pair them by the code when adding a kind.
            return (GetKind().j()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression M()
        {
            return (GetKind().K()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression A()
        {
            // This parameterless A() is distinct from A(items) and A(subscripts); the parameter
            // lists keep the overloads apart.
            return (GetKind().k()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression b()
        {
            return (GetKind().L()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression o()
        {
            return (GetKind().h()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression h()
        {
            return (GetKind().l()) ? GetReference() : throw new System.InvalidOperationException();
        }

        /// <summary>
        /// D and d test the same aqn(): D yields the field and d forwards to the target. The pairs
        /// m/N and J/j (tested with m and r) work the same way.
        /// </summary>
        public virtual System.CodeDom.CodeExpression D()
        {
            return (GetKind().aqn()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression d()
        {
            // Forwarding form of D(): the same aqn() test, but the target must implement
            // d.ExpressionSourceBase.
            return (GetKind().aqn()) ? ((d.ExpressionSourceBase)(GetTarget())).d() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression m()
        {
            return (GetKind().m()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression N()
        {
            // Casts the target to d.u. N() never returns the field.
            return (GetKind().m()) ? ((d.u)(GetTarget())).N() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression G()
        {
            return (GetKind().N()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression f()
        {
            return (GetKind().n()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression J()
        {
            return (GetKind().r()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression j()
        {
            return (GetKind().r()) ? ((d.s)(GetTarget())).j() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression e()
        {
            return (GetKind().O()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression C()
        {
            return (GetKind().o()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression F()
        {
            // F() tests P() on the scalar kind. The owner's IOffsetAccess overload calls F() for
            // context kind O.
            return (GetKind().P()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression c()
        {
            return (GetKind().p()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression O()
        {
            // O() tests R() and serves the IStateAccess reads made for context kind Q.
            return (GetKind().R()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression H()
        {
            // H() tests Q() and serves the IRawValue reads made for context kind P.
            return (GetKind().Q()) ? GetReference() : throw new System.InvalidOperationException();
        }

        public virtual System.CodeDom.CodeExpression g()
        {
            // g() tests q() and serves the d.q reads made for context kind p. Like the members
            // above it, it returns the reference whether or not the field was declared.
            return (GetKind().q()) ? GetReference() : throw new System.InvalidOperationException();
        }
    }
}
}
