/*
 * Builds expression nodes for a simulation language: storage statistics, block generators made
 * from streams, string literals, array elements, references to declared variables, step tables,
 * stream takes, block termination, transact attributes and the time variable. Each *Function class
 * picks a node from the evaluation context's space: a transact space gets the Transact* node, a
 * nested transact sub-space gets a ComputationException, and any other space gets a *Variable
 * translator. The *Variable and definition translators declare a fresh, counter-named variable in
 * a derived or constant space, add it to the context's dependencies, attach a computation node and
 * return an ExpressionWrapper. ComputedExpression nodes pair a lenient ResultKind that yields
 * Unknown or ComputationNothing with a strict RequireKind that throws CompilationError. ToScript
 * builds script text that chains simulation.Bind and simulation.Return, and CreateCodeExpression
 * builds CodeDom values through nested value classes.
 */
using System;
using System.CodeDom;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using ActionShape = ExpressionSemantics.ActionShape;
using EvalContext = ExpressionSemantics.EvalContext;
using Labels = ExpressionSemantics.Labels;
using ProcessKind = ExpressionSemantics.ProcessKind;
using ScalarKind = ExpressionSemantics.ScalarKind;
using Space = ExpressionSemantics.Space;
using TableKind = ExpressionSemantics.TableKind;
using TextHelpers = a.TextHelpers;
using TypeRef = ExpressionSemantics.TypeRef;
using ValueExpression = CodeExpressions.ValueExpression;
using Moments = B.Moments;
using ThatAttributeCode = B.ThatAttributeCode;
using ArrayShape = C.ArrayShape;
using ComputationNothing = ExpressionTree.ComputationNothing;
using Operand = ExpressionTree.Operand;
using ArgumentExpression = ExpressionCompilation.ArgumentExpression;
using BlockGeneratorExpression = d.BlockGeneratorExpression;
using CompilationError = ExpressionCompilation.CompilationError;
using GeneratorCode = d.GeneratorCode;
using IArrayEvaluator = d.IArrayEvaluator;
using IBlockStart = d.IBlockStart;
using IEmptyStream = d.IEmptyStream;
using IIndexable = d.IIndexable;
using StringExpression = d.StringExpression;
using UsedContentCode = d.UsedContentCode;
using WaitTimeCode = d.WaitTimeCode;
using WaitTimeExpression = d.WaitTimeExpression;
using ComputationException = ExpressionErrors.ComputationException;
using EmptyStatistics = F.EmptyStatistics;
using EmptyStream = F.EmptyStream;
using ComputedExpression = Expressions.ComputedExpression;
using ConstantSpace = Expressions.ConstantSpace;
using ExpressionTranslator = Expressions.ExpressionTranslator;
using Names = Expressions.Names;
using IntConstantExpression = TypedExpressions.IntConstantExpression;
using ExpressionWrapper = App.Expressions.ExpressionWrapper;
using StorageUsedContent = StreamAndUnlinkExpressions.StorageUsedContent;
using StorageWaitTime = StreamAndUnlinkExpressions.StorageWaitTime;
using StreamTake = StreamAndUnlinkExpressions.StreamTake;
using TableFunction = StreamAndUnlinkExpressions.TableFunction;
using TerminateBlock = StreamAndUnlinkExpressions.TerminateBlock;
using ReferenceComputation = BlockComputations.ReferenceComputation;
using ITableData = Translation.ITableData;

namespace BlockExpressions
{
    /// <summary>
    /// Storage.usedContent as evaluated inside a transact space; both translation methods assert
    /// that the context's space is a transact space.
    /// </summary>
    public class TransactStorageUsedContent : ComputedExpression
    {
        private readonly Operand storage;

        public TransactStorageUsedContent(Operand storage)
        {
            this.storage = storage;
        }

        /// <summary>
        /// Drops the storage operand entirely and stands in the integer constant 0, translated in
        /// the same context, for the whole call.
        /// </summary>
        public override Operand Translate(EvalContext context)
        {
            Trace.Assert(context.GetSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");

            return new IntConstantExpression(0).Translate(context);
        }

        /// <summary>
        /// Keeps the node but rebuilds it around the directly translated storage operand, so later
        /// typing and code generation see the translated form.
        /// </summary>
        public override Operand TranslateDirect(EvalContext context)
        {
            Trace.Assert(context.GetSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");

            return new TransactStorageUsedContent(storage.TranslateDirect(context));
        }

        /// <summary>
        /// Lenient typing: a storage-shaped operand gives a scalar result, and anything else gives
        /// TypeRef.Unknown instead of an error.
        /// </summary>
        public override TypeRef ResultKind()
        {
            if (ActionShape.IsStorage(storage.ResultKind().Shape())) {
                return new TypeRef(ActionShape.Scalar);
            }

            return TypeRef.Unknown;
        }

        /// <summary>
        /// Strict counterpart of ResultKind: the same storage check, but a mismatch throws a
        /// CompilationError that points at the storage operand.
        /// </summary>
        public override TypeRef RequireKind()
        {
            if (ActionShape.IsStorage(storage.RequireKind().Shape())) {
                return new TypeRef(ActionShape.Scalar);
            }

            throw new CompilationError(storage, "Expected the storage entity");
        }

        /// <summary>
        /// The doubled braces are string.Format escapes and come out as single braces. For a
        /// storage script "S" the result is "simulation.Bind(S, function(r) {", a return of
        /// StorageUsedContentBlockExpression (r), and a closing "})", each on its own line.
        /// </summary>
        public override string ToScript(string simulation)
        {
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageUsedContentBlockExpression (r));\n}})", storage.ToScript(simulation));
        }

        public override ValueExpression CreateCodeExpression()
        {
            return new UsedContentValue(this);
        }

        /// <summary>
        /// The arguments are passed on unchanged to the storage operand's code expression.
        /// </summary>
        public override ValueExpression CreateCodeExpression(CodeExpression[] args)
        {
            return new UsedContentValue(this, args);
        }

        public override string ToString()
        {
            return string.Concat("Storage.usedContent(", storage?.ToString(), ")");
        }

        /// <summary>
        /// Builds the storage's code expression once, in the constructor. The cast to IBlockStart
        /// throws InvalidCastException if the storage operand's code expression does not implement
        /// it.
        /// </summary>
        protected class UsedContentValue : ArgumentExpression, ValueExpression
        {
            private readonly IBlockStart storage;

            public UsedContentValue(TransactStorageUsedContent owner)
            {
                storage = (IBlockStart)owner.storage.CreateCodeExpression();
            }

            public UsedContentValue(TransactStorageUsedContent owner, CodeExpression[] args)
            {
                storage = (IBlockStart)owner.storage.CreateCodeExpression(args);
            }

            /// <summary>
            /// The statistics form is the base value; the scalar and sample forms are both derived
            /// from StatsCode through Moments.
            /// </summary>
            public virtual CodeExpression ScalarCode()
            {
                return Moments.ToScalar(StatsCode());
            }

            public virtual CodeExpression StatsCode()
            {
                return UsedContentCode.Create(storage);
            }

            public virtual CodeExpression SampleCode()
            {
                return Moments.ToSample(StatsCode());
            }
        }
    }

    /// <summary>
    /// Storage.usedContent outside a transact space. Direct translation turns it into a separate
    /// declared variable whose node computes the value.
    /// </summary>
    public class StorageUsedContentVariable : ExpressionTranslator
    {
        /// <summary>
        /// Static, so it is shared by every instance. Each TranslateDirect takes the current value
        /// and increments it, so generated space names never repeat within the process. It starts
        /// at 0, unlike the counters that start at 1.
        /// </summary>
        private static long counter;

        private readonly Operand storage;

        public StorageUsedContentVariable(Operand storage)
        {
            this.storage = storage;
        }

        /// <summary>
        /// The assertion admits any non-transact space, and also a transact space that is a nested
        /// transact sub-space. This path yields only the placeholder constant 0.
        /// </summary>
        public override Operand Translate(EvalContext context)
        {
            Trace.Assert(!context.GetSpace().IsTransactSpace() || context.GetSpace().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            return new IntConstantExpression(0).Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            Trace.Assert(!context.GetSpace().IsTransactSpace() || context.GetSpace().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            Space space = context.GetSpace();
            // Post-increment: the first call uses id 0 and leaves the counter at 1.
            long id = counter++;
            // Opens a derived space named, for id 0, "(storage-used-content-0)", and declares a
            // single variable "(value)" in it.
            EvalContext variable = new DerivedSpace(space, string.Concat("(storage-used-content-", id.ToString(), ")")).Open().Declare("(value)");

            // The new variable is registered as a dependency of the calling context before its
            // kind and node are set.
            context.Dependencies().Add(variable);
            variable.SetKind(ScalarKind.Double);
            // The node gets the untranslated storage operand; the variable's kind is fixed to
            // double.
            variable.SetNode(new StorageUsedContent(storage));

            // Callers receive a wrapper around the declared variable, not the storage expression.
            return new ExpressionWrapper(variable);
        }

        public override string ToString()
        {
            return string.Concat("Storage.usedContent(", storage?.ToString(), ")");
        }
    }

    /// <summary>
    /// Entry point for Storage.usedContent that chooses a translator from the context's space.
    /// </summary>
    public class StorageUsedContentFunction : ExpressionTranslator
    {
        private readonly Operand storage;

        public StorageUsedContentFunction(Operand storage)
        {
            this.storage = storage;
        }

        /// <summary>
        /// The transact-space test comes first, so a space for which both tests hold takes the
        /// transact path. A nested transact sub-space gets a ComputationException object as its
        /// result operand; it is returned, not thrown.
        /// </summary>
        public override Operand Translate(EvalContext context)
        {
            if (context.GetSpace().IsTransactSpace()) {
                return new TransactStorageUsedContent(storage).Translate(context);
            }

            if (context.GetSpace().IsNestedTransactSubSpace()) {
                return new ComputationException("The Storage.usedContent function cannot be nested within block computation");
            }

            return new StorageUsedContentVariable(storage).Translate(context);
        }

        /// <summary>
        /// Same dispatch as Translate, but each branch calls TranslateDirect.
        /// </summary>
        public override Operand TranslateDirect(EvalContext context)
        {
            if (context.GetSpace().IsTransactSpace()) {
                return new TransactStorageUsedContent(storage).TranslateDirect(context);
            }

            if (context.GetSpace().IsNestedTransactSubSpace()) {
                return new ComputationException("The Storage.usedContent function cannot be nested within block computation");
            }

            return new StorageUsedContentVariable(storage).TranslateDirect(context);
        }

        public override string ToString()
        {
            return string.Concat("Storage.usedContent(", storage?.ToString(), ")");
        }
    }

    /// <summary>
    /// Storage.waitTime inside a transact space. It mirrors TransactStorageUsedContent, but its
    /// placeholder is empty statistics and its shape is WaitStatistics instead of Scalar.
    /// </summary>
    public class TransactStorageWaitTime : ComputedExpression
    {
        private readonly Operand storage;

        public TransactStorageWaitTime(Operand storage)
        {
            this.storage = storage;
        }

        /// <summary>
        /// The storage operand is ignored and an EmptyStatistics value, translated in this context,
        /// takes its place.
        /// </summary>
        public override Operand Translate(EvalContext context)
        {
            Trace.Assert(context.GetSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");

            return new EmptyStatistics().Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            Trace.Assert(context.GetSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");

            return new TransactStorageWaitTime(storage.TranslateDirect(context));
        }

        /// <summary>
        /// Gives WaitStatistics for a storage-shaped operand and Unknown otherwise; RequireKind
        /// throws for the same mismatch.
        /// </summary>
        public override TypeRef ResultKind()
        {
            if (ActionShape.IsStorage(storage.ResultKind().Shape())) {
                return new TypeRef(ActionShape.WaitStatistics);
            }

            return TypeRef.Unknown;
        }

        public override TypeRef RequireKind()
        {
            if (ActionShape.IsStorage(storage.RequireKind().Shape())) {
                return new TypeRef(ActionShape.WaitStatistics);
            }

            throw new CompilationError(storage, "Expected the storage entity");
        }

        /// <summary>
        /// The same Bind/Return pattern as the used-content script, calling
        /// StorageWaitTimeBlockExpression on the bound storage value r.
        /// </summary>
        public override string ToScript(string simulation)
        {
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.StorageWaitTimeBlockExpression (r));\n}})", storage.ToScript(simulation));
        }

        public override ValueExpression CreateCodeExpression()
        {
            return new WaitTimeValue(this);
        }

        public override ValueExpression CreateCodeExpression(CodeExpression[] args)
        {
            return new WaitTimeValue(this, args);
        }

        public override string ToString()
        {
            return string.Concat("Storage.waitTime(", storage?.ToString(), ")");
        }

        /// <summary>
        /// Offers a single ToCode form, built by WaitTimeCode from the storage's block-start code.
        /// The cast in each constructor throws if the storage code is not an IBlockStart.
        /// </summary>
        protected class WaitTimeValue : WaitTimeExpression, ValueExpression
        {
            private readonly IBlockStart storage;

            public WaitTimeValue(TransactStorageWaitTime owner)
            {
                storage = (IBlockStart)owner.storage.CreateCodeExpression();
            }

            public WaitTimeValue(TransactStorageWaitTime owner, CodeExpression[] args)
            {
                storage = (IBlockStart)owner.storage.CreateCodeExpression(args);
            }

            public virtual CodeExpression ToCode()
            {
                return WaitTimeCode.Create(storage);
            }
        }
    }

    /// <summary>
    /// Storage.waitTime outside a transact space, declared as its own variable on direct
    /// translation.
    /// </summary>
    public class StorageWaitTimeVariable : ExpressionTranslator
    {
        /// <summary>
        /// Shared by all instances and starting at 0; it yields names such as
        /// "(storage-wait-time-0)", then "(storage-wait-time-1)".
        /// </summary>
        private static long counter;

        private readonly Operand storage;

        public StorageWaitTimeVariable(Operand storage)
        {
            this.storage = storage;
        }

        public override Operand Translate(EvalContext context)
        {
            Trace.Assert(!context.GetSpace().IsTransactSpace() || context.GetSpace().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            // Placeholder path: empty statistics instead of a declared variable.
            return new EmptyStatistics().Translate(context);
        }

        /// <summary>
        /// Declares a fresh "(value)" variable in a new derived space and registers it as a
        /// dependency. It then sets the kind to double and attaches a StorageWaitTime node built on
        /// the untranslated storage operand.
        /// </summary>
        public override Operand TranslateDirect(EvalContext context)
        {
            Trace.Assert(!context.GetSpace().IsTransactSpace() || context.GetSpace().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            Space space = context.GetSpace();
            long id = counter++;
            EvalContext variable = new DerivedSpace(space, string.Concat("(storage-wait-time-", id.ToString(), ")")).Open().Declare("(value)");

            context.Dependencies().Add(variable);
            variable.SetKind(ScalarKind.Double);
            variable.SetNode(new StorageWaitTime(storage));

            return new ExpressionWrapper(variable);
        }

        public override string ToString()
        {
            return string.Concat("Storage.waitTime(", storage?.ToString(), ")");
        }
    }

    /// <summary>
    /// Entry point for Storage.waitTime, with the same three-way dispatch as
    /// StorageUsedContentFunction.
    /// </summary>
    public class StorageWaitTimeFunction : ExpressionTranslator
    {
        private readonly Operand storage;

        public StorageWaitTimeFunction(Operand storage)
        {
            this.storage = storage;
        }

        /// <summary>
        /// Transact space first, then the nested sub-space case, which returns a
        /// ComputationException operand, then the variable translator.
        /// </summary>
        public override Operand Translate(EvalContext context)
        {
            if (context.GetSpace().IsTransactSpace()) {
                return new TransactStorageWaitTime(storage).Translate(context);
            }

            if (context.GetSpace().IsNestedTransactSubSpace()) {
                return new ComputationException("The Storage.waitTime function cannot be nested within block computation");
            }

            return new StorageWaitTimeVariable(storage).Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            if (context.GetSpace().IsTransactSpace()) {
                return new TransactStorageWaitTime(storage).TranslateDirect(context);
            }

            if (context.GetSpace().IsNestedTransactSubSpace()) {
                return new ComputationException("The Storage.waitTime function cannot be nested within block computation");
            }

            return new StorageWaitTimeVariable(storage).TranslateDirect(context);
        }

        public override string ToString()
        {
            return string.Concat("Storage.waitTime(", storage?.ToString(), ")");
        }
    }

    /// <summary>
    /// Turns a stream computation into a block generator whose shape depends on the stream's
    /// process kind.
    /// </summary>
    public class BlockGeneratorByStream : ComputedExpression
    {
        /// <summary>
        /// Set to the translation context by Translate and TranslateDirect, and null when the node
        /// comes from the single-argument constructor.
        /// </summary>
        private readonly EvalContext context;
        private readonly Operand stream;

        public BlockGeneratorByStream(Operand stream)
        {
            context = null;
            this.stream = stream;
        }

        public BlockGeneratorByStream(EvalContext context, Operand stream)
        {
            this.context = context;
            this.stream = stream;
        }

        /// <summary>
        /// Unlike the storage nodes, this makes no space assertion: both translation methods just
        /// rebuild the node with the translated stream and the given context.
        /// </summary>
        public override Operand Translate(EvalContext context)
        {
            return new BlockGeneratorByStream(context, stream.Translate(context));
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            return new BlockGeneratorByStream(context, stream.TranslateDirect(context));
        }

        /// <summary>
        /// Transact kinds are tested before arrival kinds. A kind that is neither maps to
        /// ComputationNothing rather than an error.
        /// </summary>
        private ActionShape TryGeneratorShape(ProcessKind kind)
        {
            if (ProcessKind.IsTransact(kind)) {
                return ActionShape.TransactGenerator;
            }

            if (ProcessKind.IsArrival(kind)) {
                return ActionShape.ArrivalGenerator;
            }

            return ComputationNothing.Instance;
        }

        /// <summary>
        /// Strict form of the kind mapping: an unknown kind throws a CompilationError that points
        /// at the stream operand.
        /// </summary>
        private ActionShape RequireGeneratorShape(ProcessKind kind)
        {
            if (ProcessKind.IsTransact(kind)) {
                return ActionShape.TransactGenerator;
            }

            if (ProcessKind.IsArrival(kind)) {
                return ActionShape.ArrivalGenerator;
            }

            throw new CompilationError(stream, "Unknown type of transacts");
        }

        /// <summary>
        /// Only a stream shape is unpacked to its process kind. For example, a stream of transacts
        /// gives TransactGenerator, and a non-stream shape gives ComputationNothing.
        /// </summary>
        private ActionShape TryGeneratorShape(ActionShape shape)
        {
            if (ActionShape.IsStream(shape)) {
                return TryGeneratorShape(shape.Kind());
            }

            return ComputationNothing.Instance;
        }

        /// <summary>
        /// A non-stream shape fails here, before the kind is looked at, with "Expected a stream
        /// computation".
        /// </summary>
        private ActionShape RequireGeneratorShape(ActionShape shape)
        {
            if (ActionShape.IsStream(shape)) {
                return RequireGeneratorShape(shape.Kind());
            }

            throw new CompilationError(stream, "Expected a stream computation");
        }

        public override TypeRef ResultKind()
        {
            return new TypeRef(TryGeneratorShape(stream.ResultKind().Shape()));
        }

        public override TypeRef RequireKind()
        {
            return new TypeRef(RequireGeneratorShape(stream.RequireKind().Shape()));
        }

        /// <summary>
        /// Binds the stream's script result to s and returns GeneratorBlockByStream(s) inside the
        /// simulation.
        /// </summary>
        public override string ToScript(string simulation)
        {
            return string.Format("simulation.Bind({0}, function(s) {{\n  return simulation.Return (TranslationOptionModule.GeneratorBlockByStream(s));\n}})", stream.ToScript(simulation));
        }

        public override ValueExpression CreateCodeExpression()
        {
            return new GeneratorValue(this);
        }

        public override ValueExpression CreateCodeExpression(CodeExpression[] args)
        {
            return new GeneratorValue(this, args);
        }

        public override string ToString()
        {
            return string.Concat("BlockGenerator.byStream (", stream?.ToString(), ")");
        }

        /// <summary>
        /// Casts the stream's code expression to IEmptyStream in the constructor, which throws if
        /// it has another type. ToCode then hands it to GeneratorCode.
        /// </summary>
        protected class GeneratorValue : BlockGeneratorExpression, ValueExpression
        {
            private readonly IEmptyStream stream;

            public GeneratorValue(BlockGeneratorByStream owner)
            {
                stream = (IEmptyStream)owner.stream.CreateCodeExpression();
            }

            public GeneratorValue(BlockGeneratorByStream owner, CodeExpression[] args)
            {
                stream = (IEmptyStream)owner.stream.CreateCodeExpression(args);
            }

            public virtual CodeExpression ToCode()
            {
                return GeneratorCode.Create(stream);
            }
        }
    }

    /// <summary>
    /// A constant text value. Both translations return the same instance, because there is nothing
    /// in it to translate.
    /// </summary>
    public class StringLiteral : ComputedExpression
    {
        private readonly string text;

        public StringLiteral(string text)
        {
            this.text = text;
        }

        public override Operand Translate(EvalContext context)
        {
            return this;
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            return this;
        }

        public override TypeRef ResultKind()
        {
            return new TypeRef(ActionShape.Text);
        }

        public override TypeRef RequireKind()
        {
            return new TypeRef(ActionShape.Text);
        }

        public override string ToScript(string simulation)
        {
            return string.Format("simulation.Return(TranslationOptionModule.FromString({0}))", Convert.ToString(text, NumberFormatInfo.InvariantInfo));
        }

        public override ValueExpression CreateCodeExpression()
        {
            return new StringValue(this);
        }

        public override ValueExpression CreateCodeExpression(CodeExpression[] args)
        {
            return new StringValue(this, args);
        }

        /// <summary>
        /// Backslashes are escaped first. If they were escaped later, the backslashes added for
        /// tabs, line breaks and quotes would be doubled again. For example, the text say "hi"
        /// followed by a tab becomes "say \"hi\"\t", quotes included.
        /// </summary>
        public override string ToString()
        {
            return string.Concat("\"", text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\"", "\\\""), "\"");
        }

        /// <summary>
        /// Copies the text from its owner. Both constructors produce the same value because it
        /// takes no argument code.
        /// </summary>
        private class StringValue : StringExpression, ValueExpression
        {
            private readonly string text;

            public StringValue(StringLiteral owner)
            {
                text = owner.text;
            }

            public StringValue(StringLiteral owner, CodeExpression[] args)
            {
                text = owner.text;
            }

            /// <summary>
            /// CodePrimitiveExpression is rendered by a CodeDom generator as a string literal in
            /// the generated source.
            /// </summary>
            public virtual CodeExpression ToCode()
            {
                return new CodePrimitiveExpression(text);
            }
        }
    }

    /// <summary>
    /// Element access on an array operand with any number of index operands. Typing checks that the
    /// index count matches the array's bounds.
    /// </summary>
    public class ArrayElement : ComputedExpression
    {
        private readonly Operand array;
        private readonly Operand[] indices;

        /// <summary>
        /// The params array is stored as given, so an explicit array passed by the caller is shared
        /// rather than copied.
        /// </summary>
        public ArrayElement(Operand array, params Operand[] args)
        {
            this.array = array;
            indices = args;
        }

        /// <summary>
        /// Translates every index, keeping their order, and then the array, and builds a new node
        /// from the results. TranslateDirect follows the same steps.
        /// </summary>
        public override Operand Translate(EvalContext context)
        {
            Operand[] translated = new Operand[indices.Length];

            for (int i = 0; i < indices.Length; i++) {
                translated[i] = indices[i].Translate(context);
            }

            return new ArrayElement(array.Translate(context), translated);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            Operand[] translated = new Operand[indices.Length];

            for (int i = 0; i < indices.Length; i++) {
                translated[i] = indices[i].TranslateDirect(context);
            }

            return new ArrayElement(array.TranslateDirect(context), translated);
        }

        /// <summary>
        /// Returns ComputationNothing when the array has no ArrayShape or when Bounds().Size()
        /// differs from the index count; for example, two indices against bounds of size 3. Index
        /// shapes are folded with Combine, starting from Scalar, and the fold stops at the first
        /// invalid result. If the folded shape is not pure, the element shape is lifted; otherwise
        /// it is used as is.
        /// </summary>
        private ActionShape TryElementShape(ArrayShape arrayShape)
        {
            if (arrayShape == null) {
                return ComputationNothing.Instance;
            }

            if (arrayShape.Bounds().Size() != indices.Length) {
                return ComputationNothing.Instance;
            }

            ActionShape shape = ActionShape.Scalar;

            for (int i = 0; i < indices.Length; i++) {
                shape = shape.Combine(indices[i].ResultKind().Shape());

                if (!ActionShape.IsValid(shape)) {
                    return ComputationNothing.Instance;
                }
            }

            if (!ActionShape.IsPure(shape)) {
                return arrayShape.ElementShape().Lift();
            }

            return arrayShape.ElementShape();
        }

        /// <summary>
        /// Same steps as TryElementShape, but each failure throws. A missing array shape or a count
        /// mismatch blames the array operand. An invalid combination blames the first index at
        /// which the fold became invalid.
        /// </summary>
        private ActionShape RequireElementShape(ArrayShape arrayShape)
        {
            if (arrayShape == null) {
                throw new CompilationError(array);
            }

            if (arrayShape.Bounds().Size() != indices.Length) {
                throw new CompilationError(array);
            }

            ActionShape shape = ActionShape.Scalar;

            for (int i = 0; i < indices.Length; i++) {
                shape = shape.Combine(indices[i].RequireKind().Shape());

                if (!ActionShape.IsValid(shape)) {
                    throw new CompilationError(indices[i]);
                }
            }

            if (!ActionShape.IsPure(shape)) {
                return arrayShape.ElementShape().Lift();
            }

            return arrayShape.ElementShape();
        }

        public override TypeRef ResultKind()
        {
            // The "as" cast gives null for any non-array shape. That null is what the
            // element-shape helpers treat as "no array".
            return new TypeRef(TryElementShape(array.ResultKind().Shape() as ArrayShape));
        }

        public override TypeRef RequireKind()
        {
            return new TypeRef(RequireElementShape(array.RequireKind().Shape() as ArrayShape));
        }

        /// <summary>
        /// Each index script is built in order and collected by TextHelpers.ToArrayLiteral. The
        /// array is bound first as a, then the index values as xs through SimulationModule.OfArray,
        /// and the result is Nths(a, xs).
        /// </summary>
        public override string ToScript(string simulation)
        {
            string indexScripts = TextHelpers.ToArrayLiteral(indices.Select(index => index.ToScript(simulation)).ToArray());

            return string.Format("simulation.Bind({0}, function(a) {{\n  return simulation.Bind(SimulationModule.OfArray({1}), function(xs) {{\n    return simulation.Return(TranslationOptionModule.Nths(a, xs));\n  }});\n}})", array.ToScript(simulation), indexScripts);
        }

        public override ValueExpression CreateCodeExpression()
        {
            // The array's code must implement IIndexable, or the cast throws; it is then indexed
            // with one code per index.
            return ((IIndexable)array.CreateCodeExpression()).Index(IndexCodes());
        }

        public override ValueExpression CreateCodeExpression(CodeExpression[] args)
        {
            return ((IIndexable)array.CreateCodeExpression(args)).Index(IndexCodes(args));
        }

        /// <summary>
        /// Each index contributes its statistics form (StatsCode), not its scalar form. The cast to
        /// ArgumentExpression throws for index codes of any other type.
        /// </summary>
        private CodeExpression[] IndexCodes()
        {
            CodeExpression[] codes = new CodeExpression[indices.Length];

            for (int i = 0; i < indices.Length; i++) {
                codes[i] = ((ArgumentExpression)indices[i].CreateCodeExpression()).StatsCode();
            }

            return codes;
        }

        private CodeExpression[] IndexCodes(CodeExpression[] args)
        {
            CodeExpression[] codes = new CodeExpression[indices.Length];

            for (int i = 0; i < indices.Length; i++) {
                codes[i] = ((ArgumentExpression)indices[i].CreateCodeExpression(args)).StatsCode();
            }

            return codes;
        }

        /// <summary>
        /// Array "A" with indices i and j prints as "A [i, j]". With no indices it prints "A []".
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(array.ToString()).Append(" [");

            for (int i = 0; i < indices.Length; i++) {
                if (i > 0) {
                    builder.Append(", ");
                }

                builder.Append(indices[i].ToString());
            }

            builder.Append(']');

            return builder.ToString();
        }
    }

    /// <summary>
    /// Points to a variable already declared in an equation system. Translation either keeps the
    /// reference within the same owner or re-resolves it by name under another owner.
    /// </summary>
    public class VariableReference : ComputedExpression
    {
        private readonly EvalContext variable;

        public VariableReference(EvalContext variable)
        {
            this.variable = variable;
        }

        /// <summary>
        /// Both typing methods return the variable's own value type, so they never fail here.
        /// </summary>
        public override TypeRef ResultKind()
        {
            return variable.ValueType();
        }

        public override TypeRef RequireKind()
        {
            return variable.ValueType();
        }

        /// <summary>
        /// The context and the variable must share the same equation system object, or an
        /// ArgumentException is thrown. Under the same owner the variable is duplicated and the
        /// copy is registered. Otherwise a named variable is rebuilt and translated, and that
        /// result must itself be a VariableReference.
        /// </summary>
        public override Operand Translate(EvalContext context)
        {
            if (!ReferenceEquals(context.Equations(), variable.Equations())) {
                throw new ArgumentException("The system of equations must be the same");
            }

            if (ReferenceEquals(context.Owner(), variable.Owner())) {
                // A variable whose space has an index accepts only contexts whose index it
                // includes. A null index on the variable's space skips this check.
                if (variable.GetSpace().Index() != null && !variable.GetSpace().Index().Includes(context.GetSpace().Index())) {
                    throw new ArgumentException("The substitute index is invalid");
                }

                // The duplicate, not the original, becomes the context's dependency. A new
                // reference is built only when Duplicate returns a different object.
                EvalContext copy = variable.Duplicate();

                context.Dependencies().Add(copy);

                if (!ReferenceEquals(copy, variable)) {
                    return new VariableReference(copy);
                }

                return this;
            }

            // The name comes from the variable's id. A delayed variable is wrapped in
            // Operand.Delay before translation, so the delay survives re-resolution.
            Operand term = new NamedVariable(Names.FromId(variable.Id()));

            term = variable.IsDelayed() ? Operand.Delay(term) : term;
            term = term.Translate(context);

            if (!(term is VariableReference)) {
                throw new InvalidOperationException("The substitute term can be converted to itself only!");
            }

            return term;
        }

        /// <summary>
        /// Differs from Translate only in the same-owner branch: the original variable, not a
        /// duplicate, is registered, and this same node is returned.
        /// </summary>
        public override Operand TranslateDirect(EvalContext context)
        {
            if (!ReferenceEquals(context.Equations(), variable.Equations())) {
                throw new ArgumentException("The system of equations must be the same");
            }

            if (ReferenceEquals(context.Owner(), variable.Owner())) {
                if (variable.GetSpace().Index() != null && !variable.GetSpace().Index().Includes(context.GetSpace().Index())) {
                    throw new ArgumentException("The substitute index is invalid");
                }

                context.Dependencies().Add(variable);

                return this;
            }

            Operand term = new NamedVariable(Names.FromId(variable.Id()));

            term = variable.IsDelayed() ? Operand.Delay(term) : term;
            term = term.TranslateDirect(context);

            if (!(term is VariableReference)) {
                throw new InvalidOperationException("The substitute term can be converted to itself only!");
            }

            return term;
        }

        /// <summary>
        /// Reads the value by ordinal from the simulation's map. With simulation "sim" and ordinal
        /// 3 the result is "sim.get_Map().eval().get_Item(3)".
        /// </summary>
        public override string ToScript(string simulation)
        {
            return string.Format("{0}.get_Map().eval().get_Item({1})", simulation, variable.Ordinal());
        }

        /// <summary>
        /// Code generation is delegated to the node attached to the variable, with any argument
        /// code passed through.
        /// </summary>
        public override ValueExpression CreateCodeExpression()
        {
            return variable.Node().CreateExpression();
        }

        public override ValueExpression CreateCodeExpression(CodeExpression[] args)
        {
            return variable.Node().CreateExpression(args);
        }

        public override string ToString()
        {
            return variable.DisplayName();
        }
    }

    /// <summary>
    /// Turns a table operand into a scalar function. Only TableKind.Step is handled by ToString and
    /// by the evaluator; any other kind throws InvalidOperationException there.
    /// </summary>
    public class TableTransform : ComputedExpression
    {
        private readonly TableKind kind;
        private readonly Operand table;

        public TableTransform(TableKind kind, Operand table)
        {
            this.kind = kind;
            this.table = table;
        }

        public override Operand Translate(EvalContext context)
        {
            return new TableTransform(kind, table.Translate(context));
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            return new TableTransform(kind, table.TranslateDirect(context));
        }

        /// <summary>
        /// Any table shape maps to ScalarFunction. A non-table shape gives ComputationNothing here
        /// and a CompilationError in the strict form.
        /// </summary>
        private ActionShape TryFunctionShape(ActionShape shape)
        {
            if (!ActionShape.IsTable(shape)) {
                return ComputationNothing.Instance;
            }

            return ActionShape.ScalarFunction;
        }

        private ActionShape RequireFunctionShape(ActionShape shape)
        {
            if (!ActionShape.IsTable(shape)) {
                throw new CompilationError(this, "The argument must be a table reference");
            }

            return ActionShape.ScalarFunction;
        }

        public override TypeRef ResultKind()
        {
            return new TypeRef(TryFunctionShape(table.ResultKind().Shape()));
        }

        public override TypeRef RequireKind()
        {
            return new TypeRef(RequireFunctionShape(table.RequireKind().Shape()));
        }

        /// <summary>
        /// Binds the table's script result as x and wraps it with StepwiseTable, without looking at
        /// the kind field.
        /// </summary>
        public override string ToScript(string simulation)
        {
            return string.Format("simulation.Bind({0}, function(x) {{\n  return simulation.Return(TranslationOptionModule.StepwiseTable(x));\n}})", table.ToScript(simulation));
        }

        public override ValueExpression CreateCodeExpression()
        {
            return new TransformEvaluator(this);
        }

        public override ValueExpression CreateCodeExpression(CodeExpression[] args)
        {
            return new TransformEvaluator(this, args);
        }

        public override string ToString()
        {
            if (kind == TableKind.Step) {
                return string.Concat("step (", table?.ToString(), ")");
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Keeps its owner and the argument codes, which are null for the single-argument
        /// constructor. The table's code is built only when Evaluate runs.
        /// </summary>
        protected class TransformEvaluator : IArrayEvaluator, ValueExpression
        {
            private readonly TableTransform owner;
            private readonly CodeExpression[] args;

            public TransformEvaluator(TableTransform owner) : this(owner, null)
            {
            }

            public TransformEvaluator(TableTransform owner, CodeExpression[] args)
            {
                this.owner = owner;
                this.args = args;
            }

            /// <summary>
            /// A null argument array selects the parameterless CreateCodeExpression overload on the
            /// table operand.
            /// </summary>
            private ValueExpression CreateTable()
            {
                if (args == null) {
                    return owner.table.CreateCodeExpression();
                }

                return owner.table.CreateCodeExpression(args);
            }

            /// <summary>
            /// Requires exactly one argument. For a step table it casts the table code to
            /// ITableData, which throws if it is not one, and emits a static call
            /// BuiltInFunctions.Transform(xs, ys, argument), where argument is the scalar code of
            /// the single argument.
            /// </summary>
            public virtual CodeExpression Evaluate(ArgumentExpression[] arguments)
            {
                if (arguments.Length != 1) {
                    throw new CompilationError(owner, "Expected only one argument");
                }

                if (owner.kind == TableKind.Step) {
                    ITableData tableData = (ITableData)CreateTable();
                    CodeExpression xs = tableData.XValues();
                    CodeExpression ys = tableData.YValues();

                    return new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(RenreNex.Lang.Simulations.Utils.BuiltInFunctions)), "Transform", xs, ys, arguments[0].ScalarCode());
                }

                throw new InvalidOperationException();
            }
        }
    }

    /// <summary>
    /// A literal table of (x, y) points. Create sorts the points by x and computes a slope for each
    /// one. Translation declares a constant-space variable whose node is a TableFunction over these
    /// arrays.
    /// </summary>
    public class TableDefinition : ExpressionTranslator
    {
        /// <summary>
        /// Starts at 1, so the first table space is named "(table-1)". It is shared by every
        /// instance.
        /// </summary>
        private static long counter = 1L;

        /// <summary>
        /// Parallel arrays of the same length, with x ascending after Create; slopes[i] belongs to
        /// the segment that starts at point i.
        /// </summary>
        private readonly double[] xs;
        private readonly double[] ys;
        private readonly double[] slopes;

        /// <summary>
        /// Private, so instances come only from Create, which validates, copies and sorts the data
        /// first.
        /// </summary>
        private TableDefinition(double[] xs, double[] ys, double[] slopes)
        {
            this.xs = xs;
            this.ys = ys;
            this.slopes = slopes;
        }

        /// <summary>
        /// Both translation paths call CreateVariable. Translating the same definition twice
        /// therefore declares two distinct variables.
        /// </summary>
        public override Operand Translate(EvalContext context)
        {
            return CreateVariable(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            return CreateVariable(context);
        }

        private Operand CreateVariable(EvalContext context)
        {
            Space space = context.GetSpace();
            long id = counter++;
            // Uses a ConstantSpace rather than a DerivedSpace, and leaves the variable's kind
            // unset.
            EvalContext variable = new ConstantSpace(space, string.Concat("(table-", id.ToString(), ")")).Open().Declare("(value)");

            context.Dependencies().Add(variable);
            variable.SetNode(new TableFunction(this, xs, ys, slopes));

            return new ExpressionWrapper(variable);
        }

        public override string ToString()
        {
            return Format(xs, ys);
        }

        /// <summary>
        /// Lists every point in order; xs {0, 1.5} and ys {2, 3} give "table ((0, 2), (1.5, 3))".
        /// Numbers use the invariant culture, so the decimal separator is always a dot.
        /// </summary>
        public static string Format(double[] xs, double[] ys)
        {
            StringBuilder builder = new StringBuilder("table (");

            for (int i = 0; i < xs.Length; i++) {
                AppendPoint(i, xs, ys, builder);
            }

            return builder.Append(')').ToString();
        }

        /// <summary>
        /// Shortens only when 0 &lt; maxCount &lt; xs.Length: the first maxCount - 1 points, then
        /// ", ...", then the last point. For five points and maxCount 3 that is points 0 and 1, the
        /// ellipsis and point 4. Otherwise every point is printed.
        /// </summary>
        public static string Format(double[] xs, double[] ys, int maxCount)
        {
            StringBuilder builder = new StringBuilder("table (");

            if (0 < maxCount && maxCount < xs.Length) {
                for (int i = 0; i < maxCount - 1; i++) {
                    AppendPoint(i, xs, ys, builder);
                }

                builder.Append(", ...");
                AppendPoint(xs.Length - 1, xs, ys, builder);
            } else {
                for (int i = 0; i < xs.Length; i++) {
                    AppendPoint(i, xs, ys, builder);
                }
            }

            return builder.Append(')').ToString();
        }

        /// <summary>
        /// The separator depends on the point's index, not on its position in the output. That is
        /// why the last point, after the ellipsis, still gets its leading ", ".
        /// </summary>
        private static void AppendPoint(int index, double[] xs, double[] ys, StringBuilder builder)
        {
            if (index > 0) {
                builder.Append(", ");
            }

            string x = Convert.ToString(xs[index], NumberFormatInfo.InvariantInfo);
            string y = Convert.ToString(ys[index], NumberFormatInfo.InvariantInfo);

            builder.Append('(').Append(x).Append(", ").Append(y).Append(')');
        }

        /// <summary>
        /// Clones both inputs so the caller's arrays are never reordered. Arrays of different
        /// lengths throw ArgumentException before any work is done.
        /// </summary>
        public static TableDefinition Create(double[] xs, double[] ys)
        {
            if (xs.Length != ys.Length) {
                throw new ArgumentException("Vectors x and y must be of the same size");
            }

            double[] sortedXs = (double[])xs.Clone();
            double[] sortedYs = (double[])ys.Clone();
            double[] slopes = new double[xs.Length];

            SortByX(sortedXs, sortedYs);
            ComputeSlopes(sortedXs, sortedYs, slopes);

            return new TableDefinition(sortedXs, sortedYs, slopes);
        }

        /// <summary>
        /// Insertion sort that moves each y together with its x. Only a strictly greater
        /// predecessor is swapped, so equal x values keep their input order. For example, xs {3, 1,
        /// 2} with ys {30, 10, 20} becomes {1, 2, 3} with {10, 20, 30}.
        /// </summary>
        private static void SortByX(double[] xs, double[] ys)
        {
            for (int i = 0; i < xs.Length; i++) {
                for (int j = i; j > 0 && xs[j - 1] > xs[j]; j--) {
                    double x = xs[j];
                    double y = ys[j];

                    xs[j] = xs[j - 1];
                    ys[j] = ys[j - 1];
                    xs[j - 1] = x;
                    ys[j - 1] = y;
                }
            }
        }

        /// <summary>
        /// Each slope runs from point i to point i + 1, a duplicated x gives slope 0, and the last
        /// slope is always 0. For xs {0, 2, 2, 4} and ys {1, 5, 7, 3} the slopes are {2, 0, -2, 0}.
        /// Empty input returns early, before xs[0] is read.
        /// </summary>
        private static void ComputeSlopes(double[] xs, double[] ys, double[] slopes)
        {
            if (slopes.Length == 0) {
                return;
            }

            double x0 = xs[0];
            double y0 = ys[0];

            for (int i = 0; i < slopes.Length - 1; i++) {
                double x1 = xs[i + 1];
                double y1 = ys[i + 1];

                slopes[i] = x0 == x1 ? 0d : (y1 - y0) / (x1 - x0);
                x0 = x1;
                y0 = y1;
            }

            slopes[slopes.Length - 1] = 0d;
        }
    }

    /// <summary>
    /// Stream.take: no space checks. Translate yields an empty-stream placeholder, and
    /// TranslateDirect declares a "(take-stream-N)" variable, with N starting at 1. Its StreamTake
    /// node holds the untranslated stream and count, and no kind is set.
    /// </summary>
    public class TakeStream : ExpressionTranslator
    {
        private static long counter = 1L;

        private readonly Operand stream;
        private readonly Operand count;

        public TakeStream(Operand stream, Operand count)
        {
            this.stream = stream;
            this.count = count;
        }

        public override Operand Translate(EvalContext context)
        {
            return new EmptyStream().Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            Space space = context.GetSpace();
            long id = counter++;
            EvalContext variable = new DerivedSpace(space, string.Concat("(take-stream-", id.ToString(), ")")).Open().Declare("(value)");

            context.Dependencies().Add(variable);
            variable.SetNode(new StreamTake(stream, count));

            return new ExpressionWrapper(variable);
        }

        public override string ToString()
        {
            return string.Concat("Stream.take(", stream?.ToString(), ", ", count?.ToString(), ")");
        }
    }

    /// <summary>
    /// Block.terminate: both translation paths declare a "(terminate-block-N)" variable. Both share
    /// one static counter, so the ids stay distinct across the two paths.
    /// </summary>
    public class TerminateBlockFunction : ExpressionTranslator
    {
        private static long counter = 1L;

        public TerminateBlockFunction()
        {
        }

        public override Operand Translate(EvalContext context)
        {
            Space space = context.GetSpace();
            long id = counter++;
            EvalContext variable = new DerivedSpace(space, string.Concat("(terminate-block-", id.ToString(), ")")).Open().Declare("(value)");

            context.Dependencies().Add(variable);
            // The Translate path sets no kind. Its node is a ReferenceComputation over a duplicate
            // of the just-declared variable, paired with a TerminateBlock.
            variable.SetNode(new ReferenceComputation(variable.Duplicate(), new TerminateBlock()));

            return new ExpressionWrapper(variable);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            Space space = context.GetSpace();
            long id = counter++;
            EvalContext variable = new DerivedSpace(space, string.Concat("(terminate-block-", id.ToString(), ")")).Open().Declare("(value)");

            context.Dependencies().Add(variable);
            // The direct path sets the kind to double and attaches TerminateBlock directly, with
            // no reference wrapper.
            variable.SetKind(ScalarKind.Double);
            variable.SetNode(new TerminateBlock());

            return new ExpressionWrapper(variable);
        }

        public override string ToString()
        {
            return "Block.terminate";
        }
    }

    /// <summary>
    /// Refers to a named attribute of the current transact. Translation only records the context
    /// alongside the name.
    /// </summary>
    public class ThatAttribute : ComputedExpression
    {
        private readonly EvalContext context;
        private readonly string name;

        public ThatAttribute(string name)
        {
            context = null;
            this.name = name;
        }

        public ThatAttribute(EvalContext context, string name)
        {
            this.context = context;
            this.name = name;
        }

        public override Operand Translate(EvalContext context)
        {
            return new ThatAttribute(context, name);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            return new ThatAttribute(context, name);
        }

        public override TypeRef ResultKind()
        {
            return new TypeRef(ActionShape.Attribute);
        }

        public override TypeRef RequireKind()
        {
            return new TypeRef(ActionShape.Attribute);
        }

        /// <summary>
        /// The name is placed into the script as is, so "weight" gives "simulation.Return
        /// (TranslationOptionModule.ThatAttribute (weight))".
        /// </summary>
        public override string ToScript(string simulation)
        {
            return string.Format("simulation.Return (TranslationOptionModule.ThatAttribute ({0}))", name);
        }

        public override ValueExpression CreateCodeExpression()
        {
            return new AttributeValue(this);
        }

        public override ValueExpression CreateCodeExpression(CodeExpression[] args)
        {
            return new AttributeValue(this, args);
        }

        public override string ToString()
        {
            return string.Concat("that.", name);
        }

        /// <summary>
        /// All three value forms come from ThatAttributeCode, keyed by the attribute name. Argument
        /// code is not used.
        /// </summary>
        protected class AttributeValue : ArgumentExpression, ValueExpression
        {
            private readonly string name;

            public AttributeValue(ThatAttribute owner)
            {
                name = owner.name;
            }

            public AttributeValue(ThatAttribute owner, CodeExpression[] args)
            {
                name = owner.name;
            }

            public virtual CodeExpression ScalarCode()
            {
                return ThatAttributeCode.Scalar(name);
            }

            public virtual CodeExpression StatsCode()
            {
                return ThatAttributeCode.Stats(name);
            }

            public virtual CodeExpression SampleCode()
            {
                return ThatAttributeCode.Sample(name);
            }
        }
    }

    /// <summary>
    /// The current time inside a transact space. Both translations assert the space and return the
    /// node unchanged.
    /// </summary>
    public class TransactTime : ComputedExpression
    {
        public TransactTime()
        {
        }

        public override Operand Translate(EvalContext context)
        {
            Trace.Assert(context.GetSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");

            return this;
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            Trace.Assert(context.GetSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");

            return this;
        }

        public override TypeRef ResultKind()
        {
            return new TypeRef(ActionShape.Time);
        }

        public override TypeRef RequireKind()
        {
            return new TypeRef(ActionShape.Time);
        }

        public override string ToScript(string simulation)
        {
            return "simulation.Return(TranslationOptionModule.Time)";
        }

        public override ValueExpression CreateCodeExpression()
        {
            return new TimeValue(this);
        }

        public override ValueExpression CreateCodeExpression(CodeExpression[] args)
        {
            return new TimeValue(this, args);
        }

        public override string ToString()
        {
            return "time";
        }

        /// <summary>
        /// The scalar form is a CodeDom reference to a method parameter named "time". The generated
        /// method must therefore declare that parameter. The statistics and sample forms are
        /// derived from this scalar.
        /// </summary>
        protected class TimeValue : ArgumentExpression, ValueExpression
        {
            public TimeValue(TransactTime owner)
            {
            }

            public TimeValue(TransactTime owner, CodeExpression[] args)
            {
            }

            public virtual CodeExpression ScalarCode()
            {
                return new CodeArgumentReferenceExpression("time");
            }

            public virtual CodeExpression StatsCode()
            {
                return Moments.FromScalar(ScalarCode());
            }

            public virtual CodeExpression SampleCode()
            {
                return Moments.ToSample(ScalarCode());
            }
        }
    }

    /// <summary>
    /// The time variable: inside a transact space it is TransactTime, in a nested transact
    /// sub-space it is a returned ComputationException, and elsewhere it is the named variable
    /// Labels.Time.
    /// </summary>
    public class TimeVariable : ExpressionTranslator
    {
        public TimeVariable()
        {
        }

        public override Operand Translate(EvalContext context)
        {
            if (context.GetSpace().IsTransactSpace()) {
                return new TransactTime().Translate(context);
            }

            if (context.GetSpace().IsNestedTransactSubSpace()) {
                return new ComputationException("The time variable cannot be nested within block computation");
            }

            return new NamedVariable(Labels.Time).Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            if (context.GetSpace().IsTransactSpace()) {
                return new TransactTime().TranslateDirect(context);
            }

            if (context.GetSpace().IsNestedTransactSubSpace()) {
                return new ComputationException("The time variable cannot be nested within block computation");
            }

            return new NamedVariable(Labels.Time).TranslateDirect(context);
        }

        public override string ToString()
        {
            return "time";
        }
    }
}
