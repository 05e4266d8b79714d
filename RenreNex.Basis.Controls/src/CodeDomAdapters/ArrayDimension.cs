/*
 * Turns a chain of dimension nodes into CodeDom expressions and statements for jagged arrays whose
 * indices run between inclusive lower and upper bound expressions. Subclasses supply each node's
 * own dimension count (SubRank), the total count along the chain (Depth), the Next node and
 * per-dimension bound expressions. The base class maps a global dimension index onto the node that
 * owns it, names index variables i0, i1 and so on, and stores elements zero-based by subtracting
 * the lower bound. Builders emit allocations, length checks or bare nested loops, placing
 * allocation and check statements before the loop that reaches into the sub-arrays.
 */
using System.Diagnostics;
using System.CodeDom;
using ModelGraph;
using RenreNex.Lang.Simulations.Exceptions;

namespace CodeDomAdapters
{
    /// <summary>
    /// A node owns the last SubRank of its Depth global dimensions, numbered from the offset Depth
    /// - SubRank; dimensions below that offset are reached through Next. Example: Depth 3 and
    /// SubRank 1 give this node global dimension 2 only.
    /// </summary>
    public abstract class ArrayDimension : IExpressionNode
    {
        /// <summary>
        /// RenderLowerBound and RenderUpperBound follow this link until they reach the node that
        /// owns a dimension; Matches follows it until null.
        /// </summary>
        public abstract IExpressionNode Next();

        public abstract int Depth();

        public abstract int SubRank();

        public abstract DataUnit Current();

        public abstract ModelCollection Owner();

        /// <summary>
        /// Here Rank is SubRank, the count of dimensions this node owns; the bound walk reads it
        /// through IExpressionNode.
        /// </summary>
        public int Rank()
        {
            return SubRank();
        }

        /// <summary>
        /// Render gives the inclusive lower bound and RenderIndexed the inclusive upper bound of a
        /// local dimension in 0..SubRank-1; the generated loops run from one to the other with
        /// &lt;=.
        /// </summary>
        public abstract CodeExpression Render(SimulationCodeTypes types, int index);

        public abstract CodeExpression RenderIndexed(SimulationCodeTypes types, int index);

        /// <summary>
        /// Walks from node through its successors and reports whether this instance appears among
        /// them by reference; a null node gives false.
        /// </summary>
        public bool Matches(IExpressionNode node)
        {
            for (; node != null; node = node.Next())
            {
                if (node == this)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lower bound of a global dimension, resolved through the chain rather than by this node's
        /// local numbering.
        /// </summary>
        public CodeExpression RenderUnsigned(SimulationCodeTypes types, int index)
        {
            return RenderLowerBound(types, this, index);
        }

        /// <summary>
        /// Upper bound of a global dimension, resolved through the chain in the same way.
        /// </summary>
        public CodeExpression RenderReversed(SimulationCodeTypes types, int index)
        {
            return RenderUpperBound(types, this, index);
        }

        /// <summary>
        /// Moves forward through Next while index lies below the current node's offset Depth -
        /// Rank, then asks that node for its local dimension. Example: from a head with Depth 3 and
        /// Rank 1, global index 2 stays here as local 0. Global index 0 moves on to a Next node
        /// with Depth 2 and Rank 2 and is rendered there as local 0. index must lie in 0..Depth-1,
        /// and the chain must reach the owning node before Next returns null.
        /// </summary>
        private static CodeExpression RenderLowerBound(SimulationCodeTypes types, IExpressionNode node, int index)
        {
            while (index < node.Depth() - node.Rank()) { node = node.Next(); }
            return node.Render(types, index - (node.Depth() - node.Rank()));
        }

        /// <summary>
        /// Same walk as RenderLowerBound, ending in RenderIndexed to get the upper bound.
        /// </summary>
        private static CodeExpression RenderUpperBound(SimulationCodeTypes types, IExpressionNode node, int index)
        {
            while (index < node.Depth() - node.Rank()) { node = node.Next(); }
            return node.RenderIndexed(types, index - (node.Depth() - node.Rank()));
        }

        /// <summary>
        /// Names the global index variable for a local dimension: with Depth 3 and SubRank 1, local
        /// index 0 gives i2.
        /// </summary>
        public CodeExpression RenderOffset(int index)
        {
            return new CodeVariableReferenceExpression("i" + (Depth() - SubRank() + index));
        }

        /// <summary>
        /// Names the index variable of a global dimension directly, so index 1 gives i1.
        /// </summary>
        public CodeExpression RenderSize(int index)
        {
            return new CodeVariableReferenceExpression("i" + index);
        }

        /// <summary>
        /// Length of this node's own local dimension as upper - lower + 1, counting both bounds.
        /// For example, bounds 1 and 5 give 5 - 1 + 1, which is 5.
        /// </summary>
        public CodeExpression RenderSigned(SimulationCodeTypes types, int index)
        {
            CodeExpression lowerBoundExpression = Render(types, index);
            CodeExpression upperBoundExpression = RenderIndexed(types, index);
            CodeExpression lengthExpression = new CodePrimitiveExpression(1);
            CodeExpression resultExpression = new CodeBinaryOperatorExpression(
                new CodeBinaryOperatorExpression(upperBoundExpression, CodeBinaryOperatorType.Subtract, lowerBoundExpression),
                CodeBinaryOperatorType.Add, lengthExpression);
            return resultExpression;
        }

        /// <summary>
        /// Same length formula for a global dimension, with both bounds looked up through the
        /// chain, so it also covers dimensions owned by Next nodes. Every allocation size and
        /// length check below uses this form.
        /// </summary>
        public CodeExpression RenderShifted(SimulationCodeTypes types, int index)
        {
            CodeExpression lowerBoundExpression = RenderUnsigned(types, index);
            CodeExpression upperBoundExpression = RenderReversed(types, index);
            CodeExpression lengthExpression = new CodePrimitiveExpression(1);
            CodeExpression resultExpression = new CodeBinaryOperatorExpression(
                new CodeBinaryOperatorExpression(upperBoundExpression, CodeBinaryOperatorType.Subtract, lowerBoundExpression),
                CodeBinaryOperatorType.Add, lengthExpression);
            return resultExpression;
        }

        /// <summary>
        /// Product of the lengths of this node's own dimensions, starting from the literal 1.
        /// SubRank 2 yields (1 * len0) * len1, and SubRank 0 yields just 1.
        /// </summary>
        public CodeExpression RenderTerm(SimulationCodeTypes types)
        {
            CodeExpression resultExpression = new CodePrimitiveExpression(1);
            for (int i = 0; i < SubRank(); i++)
            {
                resultExpression = new CodeBinaryOperatorExpression(resultExpression, CodeBinaryOperatorType.Multiply, RenderSigned(types, i));
            }
            return resultExpression;
        }

        /// <summary>
        /// Product of the lengths over all Depth global dimensions, which is the element count
        /// across the whole chain.
        /// </summary>
        public CodeExpression RenderTermAlt(SimulationCodeTypes types)
        {
            CodeExpression resultExpression = new CodePrimitiveExpression(1);
            for (int i = 0; i < Depth(); i++)
            {
                resultExpression = new CodeBinaryOperatorExpression(resultExpression, CodeBinaryOperatorType.Multiply, RenderShifted(types, i));
            }
            return resultExpression;
        }

        /// <summary>
        /// Index variables of this node's own dimensions, in order, numbered from the offset Depth
        /// - SubRank.
        /// </summary>
        public CodeExpression[] Arguments()
        {
            CodeExpression[] results = new CodeExpression[SubRank()];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = RenderOffset(i);
            }
            return results;
        }

        /// <summary>
        /// Index variables for every global dimension, i0 up to i(Depth-1); the loop builders
        /// declare exactly these names.
        /// </summary>
        public CodeExpression[] Parameters()
        {
            CodeExpression[] results = new CodeExpression[Depth()];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = RenderSize(i);
            }
            return results;
        }

        public CodeExpression RenderWith(SimulationCodeTypes types, CodeExpression variable)
        {
            return RenderWithArgs(types, Parameters(), variable);
        }

        /// <summary>
        /// Indexes variable through every dimension using the caller's index expressions, which
        /// need at least Depth entries.
        /// </summary>
        public CodeExpression RenderWithArgs(SimulationCodeTypes types, CodeExpression[] indexVariables, CodeExpression variable)
        {
            return RenderWithArgsAt(types, indexVariables, variable, Depth());
        }

        /// <summary>
        /// Applies the first s dimensions as nested jagged indexing, subtracting each dimension's
        /// lower bound so that storage starts at zero. Example: with s 2 and lower bounds 1 and 0,
        /// v becomes v[i0 - 1][i1 - 0]. With s 0, variable comes back unchanged. The builders pass
        /// s = i to reach the element that holds the level-i array.
        /// </summary>
        public CodeExpression RenderWithArgsAt(SimulationCodeTypes types, CodeExpression[] indexVariables, CodeExpression variable, int s)
        {
            for (int i = 0; i < s; i++)
            {
                CodeExpression indexExpression = RenderUnsigned(types, i);
                CodeExpression newIndexExpression = 
                    new CodeBinaryOperatorExpression(
                        indexVariables[i], 
                        CodeBinaryOperatorType.Subtract, 
                        indexExpression);
                variable = new CodeArrayIndexerExpression(variable, newIndexExpression);
            }
            return variable;
        }

        /// <summary>
        /// Builds a string concatenation for display, not an array access. With s 2 it yields
        /// variable + "[" + i0 + ", " + i1 + "]", using the raw index values with no lower-bound
        /// shift; with s 0 it still appends both brackets.
        /// </summary>
        public CodeExpression RenderList(CodeExpression[] indexVariables, CodeExpression variable)
        {
            return RenderListAt(indexVariables, variable, Depth());
        }

        public CodeExpression RenderListAt(CodeExpression[] indexVariables, CodeExpression variable, int s)
        {
            variable = new CodeBinaryOperatorExpression(
                variable, 
                CodeBinaryOperatorType.Add, 
                new CodePrimitiveExpression("["));
            for (int i = 0; i < s; i++)
            {
                if (i > 0)
                {
                    variable = new CodeBinaryOperatorExpression(
                        variable, 
                        CodeBinaryOperatorType.Add, 
                        new CodePrimitiveExpression(", "));
                }
                CodeExpression indexVariable = indexVariables[i];
                variable = new CodeBinaryOperatorExpression(
                    variable, 
                    CodeBinaryOperatorType.Add, 
                    indexVariable);
            }
            variable = new CodeBinaryOperatorExpression(
                variable, 
                CodeBinaryOperatorType.Add, 
                new CodePrimitiveExpression("]"));
            return variable;
        }

        /// <summary>
        /// Wraps elementType in one single-dimensional array level per global dimension, which
        /// gives a jagged type: double with Depth 2 becomes double[][].
        /// </summary>
        public CodeTypeReference ResolveType(CodeTypeReference elementType)
        {
            for (int i = 0; i < Depth(); i++)
            {
                elementType = new CodeTypeReference(elementType, 1);
            }
            return elementType;
        }

        /// <summary>
        /// Emits an allocation of the top array followed by nested loops that allocate each lower
        /// level. Example for Depth 2 and double: variable =
        /// (double[][])Array.CreateInstance(typeof(double[]), len0), then a loop over i0 that
        /// assigns variable[i0 - lo0] = (double[])Array.CreateInstance(typeof(double), len1). With
        /// Depth 1 no loop is made, and only the first assignment is returned.
        /// </summary>
        public CodeStatement[] RenderTyped(SimulationCodeTypes types, CodeExpression variable, CodeTypeReference elementType)
        {
            Trace.Assert(Depth() > 0, "this.Rank > 0");
            CodeExpression[] indexVariables = Parameters();
            CodeIterationStatement outerLoop = null, innerLoop = null;
            // elementTypes[i] is the element type of the arrays created at level i, so level 0
            // holds the most nested type.
            CodeTypeReference[] elementTypes = GetElementTypes(elementType, Depth());
            for (int i = 0; i < Depth(); i++)
            {
                // The last dimension gets no loop, because its arrays are allocated inside the
                // loop of the level above.
                CodeIterationStatement loop = (i < Depth() - 1) ? CreateMutableLoop(types, i) : null;

                // The first pass only records the outermost loop. Each later level allocates its
                // arrays inside the current innermost loop, where the index variables of the
                // earlier levels are already declared.
                if (outerLoop == null)
                {
                    outerLoop = innerLoop = loop;
                }
                else
                {
                    CodeExpression size = RenderShifted(types, i);
                    CodeExpression creation = CreateArray(elementTypes[i], size);
                    CodeExpression element = RenderWithArgsAt(types, indexVariables, variable, i);
                    innerLoop.Statements.Add(new CodeAssignStatement(element, creation));

                    // The next loop is nested after the allocation, so its body can index into the
                    // array just created.
                    if (loop != null)
                    {
                        innerLoop.Statements.Add(loop);
                        innerLoop = loop;
                    }
                }
            }
            // The top-level allocation has to come before the loop, which writes into its
            // elements.
            CodeExpression firstSize = RenderShifted(types, 0);
            CodeExpression firstCreation = CreateArray(elementTypes[0], firstSize);
            if (outerLoop == null)
            {
                return new CodeStatement[] {
                    new CodeAssignStatement(variable, firstCreation)
                };
            }
            else
            {
                return new CodeStatement[] {
                    new CodeAssignStatement(variable, firstCreation),
                    outerLoop
                };
            }
        }

        /// <summary>
        /// Same allocation pattern as RenderTyped for several variables at once, each with its own
        /// leaf element type; variables needs at least as many entries as elementTypes. The result
        /// holds all top-level allocations first, then the single shared loop nest when Depth
        /// exceeds 1.
        /// </summary>
        public CodeStatement[] RenderTypedArgs(SimulationCodeTypes types, CodeExpression[] variables, CodeTypeReference[] elementTypes)
        {
            Trace.Assert(Depth() > 0, "this.Rank > 0");
            CodeExpression[] indexVariables = Parameters();

            CodeIterationStatement outerLoop = null, innerLoop = null;
            CodeTypeReference[][] elementTypeSets = GetElementTypeSets(elementTypes, Depth());
            for (int i = 0; i < Depth(); i++)
            {
                CodeIterationStatement loop = (i < Depth() - 1) ? CreateMutableLoop(types, i) : null;

                if (outerLoop == null)
                {
                    outerLoop = innerLoop = loop;
                }
                else
                {
                    CodeExpression size = RenderShifted(types, i);
                    // Each variable gets its sub-array of the same size at this level before the
                    // loops go one level deeper.
                    for (int k = 0; k < elementTypes.Length; k++)
                    {
                        CodeExpression creation = CreateArray(elementTypeSets[k][i], size);
                        CodeExpression element = RenderWithArgsAt(types, indexVariables, variables[k], i);
                        innerLoop.Statements.Add(new CodeAssignStatement(element, creation));
                    }

                    if (loop != null)
                    {
                        innerLoop.Statements.Add(loop);
                        innerLoop = loop;
                    }
                }
            }
            CodeExpression firstSize = RenderShifted(types, 0);
            // One slot per variable, plus one for the loop nest when there is one.
            CodeStatement[] statements = new CodeStatement[elementTypes.Length + (outerLoop != null ? 1 : 0)];
            if (outerLoop != null)
            {
                statements[elementTypes.Length] = outerLoop;
            }
            for (int k = 0; k < elementTypes.Length; k++)
            {
                CodeExpression creation = CreateArray(elementTypeSets[k][0], firstSize);
                statements[k] = new CodeAssignStatement(variables[k], creation);
            }

            return statements;
        }

        /// <summary>
        /// Like RenderTyped, but it also loops over the last dimension, so the innermost body stays
        /// open. The returned StatementBlock carries the top statements, the innermost loop's
        /// statement collection for the caller to append to, and the index variables in scope
        /// there. Depth must be positive, or outerLoop stays null.
        /// </summary>
        public StatementBlock Declare(SimulationCodeTypes types, CodeExpression variable, CodeTypeReference elementType)
        {
            Trace.Assert(Depth() > 0, "this.Rank > 0");
            CodeExpression[] indexVariables = Parameters();
            CodeIterationStatement outerLoop = null, innerLoop = null;
            CodeTypeReference[] elementTypes = GetElementTypes(elementType, Depth());
            for (int i = 0; i < Depth(); i++)
            {
                // Every dimension gets a loop here, the last one included.
                CodeIterationStatement loop = CreateMutableLoop(types, i);

                if (outerLoop == null)
                {
                    outerLoop = innerLoop = loop;
                }
                else
                {
                    CodeExpression size = RenderShifted(types, i);
                    CodeExpression creation = CreateArray(elementTypes[i], size);
                    CodeExpression element = RenderWithArgsAt(types, indexVariables, variable, i);
                    innerLoop.Statements.Add(new CodeAssignStatement(element, creation));
                    innerLoop.Statements.Add(loop);
                    innerLoop = loop;
                }
            }
            CodeExpression firstSize = RenderShifted(types, 0);
            CodeExpression firstCreation = CreateArray(elementTypes[0], firstSize);
            return new StatementBlock(new CodeStatement[] {
                new CodeAssignStatement(variable, firstCreation),
                outerLoop
            }, innerLoop.Statements, indexVariables);
        }

        /// <summary>
        /// Multi-variable form of Declare. It allocates one jagged array per element type and
        /// shares one loop nest, whose innermost body is handed back.
        /// </summary>
        public StatementBlock DeclareArgs(SimulationCodeTypes types, CodeExpression[] variables, CodeTypeReference[] elementTypes)
        {
            Trace.Assert(Depth() > 0, "this.Rank > 0");
            CodeExpression[] indexVariables = Parameters();

            CodeIterationStatement outerLoop = null, innerLoop = null;
            CodeTypeReference[][] elementTypeSets = GetElementTypeSets(elementTypes, Depth());
            for (int i = 0; i < Depth(); i++)
            {
                CodeIterationStatement loop = CreateMutableLoop(types, i);

                if (outerLoop == null)
                {
                    outerLoop = innerLoop = loop;
                }
                else
                {
                    CodeExpression size = RenderShifted(types, i);
                    for (int k = 0; k < elementTypes.Length; k++)
                    {
                        CodeExpression creation = CreateArray(elementTypeSets[k][i], size);
                        CodeExpression element = RenderWithArgsAt(types, indexVariables, variables[k], i);
                        innerLoop.Statements.Add(new CodeAssignStatement(element, creation));
                    }

                    innerLoop.Statements.Add(loop);
                    innerLoop = loop;
                }
            }
            CodeExpression firstSize = RenderShifted(types, 0);
            // The allocations take the first slots and the loop nest the last, so the arrays exist
            // before the loop reaches into them.
            CodeStatement[] statements = new CodeStatement[elementTypes.Length + 1];
            statements[elementTypes.Length] = outerLoop;
            for (int k = 0; k < elementTypes.Length; k++)
            {
                CodeExpression creation = CreateArray(elementTypeSets[k][0], firstSize);
                statements[k] = new CodeAssignStatement(variables[k], creation);
            }
            return new StatementBlock(statements, innerLoop.Statements, indexVariables);
        }

        /// <summary>
        /// Bare nested loops over all Depth dimensions with no allocation; it returns the innermost
        /// body for per-element statements.
        /// </summary>
        public StatementBlock DeclareAll(SimulationCodeTypes types)
        {
            Trace.Assert(Depth() > 0, "this.Rank > 0");

            CodeExpression[] indexVariables = Parameters();
            CodeIterationStatement outerLoop = null, innerLoop = null;
            for (int i = 0; i < Depth(); i++)
            {
                CodeIterationStatement loop = CreateMutableLoop(types, i);

                if (outerLoop == null)
                {
                    outerLoop = innerLoop = loop;
                }
                else
                {
                    innerLoop.Statements.Add(loop);
                    innerLoop = loop;
                }
            }

            return new StatementBlock(new CodeStatement[] { outerLoop }, innerLoop.Statements, indexVariables);
        }

        /// <summary>
        /// Nested loops over this node's own dimensions only, global indices Depth - SubRank up to
        /// Depth - 1, so the index variables match those from Arguments. Example: Depth 3 and
        /// SubRank 1 give a single loop that declares i2. SubRank must be positive.
        /// </summary>
        public StatementBlock DefineAll(SimulationCodeTypes types)
        {
            Trace.Assert(SubRank() > 0, "this.SubRank > 0");

            CodeExpression[] indexVariables = Arguments();
            CodeIterationStatement outerLoop = null, innerLoop = null;
            for (int i = Depth() - SubRank(); i < Depth(); i++)
            {
                CodeIterationStatement loop = CreateMutableLoop(types, i);

                if (outerLoop == null)
                {
                    outerLoop = innerLoop = loop;
                }
                else
                {
                    innerLoop.Statements.Add(loop);
                    innerLoop = loop;
                }
            }
            return new StatementBlock(new CodeStatement[] { outerLoop }, innerLoop.Statements, indexVariables);
        }

        /// <summary>
        /// Emits length checks instead of allocations. The top array must have length len0, and
        /// loops over dimensions 0..Depth-2 check each sub-array against the length of the next
        /// dimension. Any difference throws ModifiedArrayDimensionException. Each check reads
        /// Length on an indexed element, so the whole jagged structure must already exist.
        /// </summary>
        public CodeStatement[] Assign(SimulationCodeTypes types, CodeExpression variable)
        {
            Trace.Assert(Depth() > 0, "this.Rank > 0");

            CodeExpression[] indexVariables = Parameters();
            CodeIterationStatement outerLoop = null, innerLoop = null;
            for (int i = 0; i < Depth(); i++)
            {
                // Check loops use i0, i1 and so on directly as loop counters, with no separate
                // copy.
                CodeIterationStatement loop = (i < Depth() - 1) ? CreateCheckLoop(types, i) : null;

                if (outerLoop == null)
                {
                    outerLoop = innerLoop = loop;
                }
                else
                {
                    CodeExpression size = RenderShifted(types, i);
                    CodeExpression element = RenderWithArgsAt(types, indexVariables, variable, i);
                    innerLoop.Statements.Add(CreateDimensionCheck(element, size));

                    if (loop != null)
                    {
                        innerLoop.Statements.Add(loop);
                        innerLoop = loop;
                    }
                }
            }
            CodeExpression firstSize = RenderShifted(types, 0);
            if (outerLoop == null)
            {
                return new CodeStatement[] { 
                    CreateDimensionCheck(variable, firstSize) 
                };
            }
            else
            {
                return new CodeStatement[] { 
                    CreateDimensionCheck(variable, firstSize),
                    outerLoop
                };
            }
        }

        /// <summary>
        /// Length checks for several arrays over one shared loop nest: the top-level checks come
        /// first, then the loop when Depth exceeds 1.
        /// </summary>
        public CodeStatement[] AssignAll(SimulationCodeTypes types, CodeExpression[] variables)
        {
            Trace.Assert(Depth() > 0, "this.Rank > 0");

            CodeExpression[] indexVariables = Parameters();

            CodeIterationStatement outerLoop = null, innerLoop = null;
            for (int i = 0; i < Depth(); i++)
            {
                CodeIterationStatement loop = (i < Depth() - 1) ? CreateCheckLoop(types, i) : null;

                if (outerLoop == null)
                {
                    outerLoop = innerLoop = loop;
                }
                else
                {
                    CodeExpression size = RenderShifted(types, i);
                    for (int k = 0; k < variables.Length; k++)
                    {
                        CodeExpression element = RenderWithArgsAt(types, indexVariables, variables[k], i);
                        innerLoop.Statements.Add(CreateDimensionCheck(element, size));
                    }

                    if (loop != null)
                    {
                        innerLoop.Statements.Add(loop);
                        innerLoop = loop;
                    }
                }
            }
            CodeExpression firstSize = RenderShifted(types, 0);
            CodeStatement[] statements = new CodeStatement[variables.Length + (outerLoop != null ? 1 : 0)];
            if (outerLoop != null)
            {
                statements[variables.Length] = outerLoop;
            }
            for (int k = 0; k < variables.Length; k++)
            {
                statements[k] = CreateDimensionCheck(variables[k], firstSize);
            }

            return statements;
        }

        /// <summary>
        /// Emits for (int iNmut = lower; iNmut &lt;= upper; iNmut = iNmut + 1) with int iN = iNmut
        /// as the first body statement. Statements the caller appends see iN, and assigning to iN
        /// there leaves iNmut, and so the iteration, unchanged. The upper bound sits in the test,
        /// so generated code evaluates it on every pass.
        /// </summary>
        private CodeIterationStatement CreateMutableLoop(SimulationCodeTypes types, int i)
        {
            CodeIterationStatement result = new CodeIterationStatement();
            CodeExpression indexVariable = new CodeVariableReferenceExpression("i" + i + "mut");
            CodeExpression lowerBoundExpression = RenderUnsigned(types, i);
            CodeExpression upperBoundExpression = RenderReversed(types, i);
            CodeExpression loopIncrement = new CodePrimitiveExpression(1);
            CodeExpression loopIncrementExpression = new CodeBinaryOperatorExpression(indexVariable, CodeBinaryOperatorType.Add, loopIncrement);
            CodeExpression loopEndExpression = new CodeBinaryOperatorExpression(indexVariable, CodeBinaryOperatorType.LessThanOrEqual, upperBoundExpression);
            result.InitStatement = new CodeVariableDeclarationStatement(typeof(int), "i" + i + "mut", lowerBoundExpression);
            result.TestExpression = loopEndExpression;
            result.IncrementStatement = new CodeAssignStatement(indexVariable, loopIncrementExpression);
            result.Statements.Add(new CodeVariableDeclarationStatement(typeof(int), "i" + i, indexVariable));
            return result;
        }

        /// <summary>
        /// Same inclusive range, but the counter itself is iN and the body starts empty.
        /// </summary>
        private CodeIterationStatement CreateCheckLoop(SimulationCodeTypes types, int i)
        {
            CodeIterationStatement result = new CodeIterationStatement();
            CodeExpression indexVariable = new CodeVariableReferenceExpression("i" + i);
            CodeExpression lowerBoundExpression = RenderUnsigned(types, i);
            CodeExpression upperBoundExpression = RenderReversed(types, i);
            CodeExpression loopIncrement = new CodePrimitiveExpression(1);
            CodeExpression loopIncrementExpression = new CodeBinaryOperatorExpression(indexVariable, CodeBinaryOperatorType.Add, loopIncrement);
            CodeExpression loopEndExpression = new CodeBinaryOperatorExpression(indexVariable, CodeBinaryOperatorType.LessThanOrEqual, upperBoundExpression);
            result.InitStatement = new CodeVariableDeclarationStatement(typeof(int), "i" + i, lowerBoundExpression);
            result.TestExpression = loopEndExpression;
            result.IncrementStatement = new CodeAssignStatement(indexVariable, loopIncrementExpression);
            return result;
        }

        /// <summary>
        /// Produces (T[])Array.CreateInstance(typeof(T), size): a zero-based, one-dimensional array
        /// of length size whose elements have type elementType.
        /// </summary>
        private static CodeExpression CreateArray(CodeTypeReference elementType, CodeExpression size)
        {
            CodeExpression typeOfExpression = new CodeTypeOfExpression(elementType);
            CodeExpression createInstanceMethodExpression = 
                new CodeMethodInvokeExpression(
                    new CodeTypeReferenceExpression(typeof(System.Array)), 
                    "CreateInstance",
                    new CodeExpression[] {
                        typeOfExpression, 
                        size
                    });
            CodeTypeReference resultTypeReference = new CodeTypeReference(elementType, 1);
            return new CodeCastExpression(resultTypeReference, createInstanceMethodExpression);
        }

        /// <summary>
        /// Produces if (array.Length != expectedSize) throw new ModifiedArrayDimensionException();
        /// where the exception is built with its parameterless constructor.
        /// </summary>
        private static CodeStatement CreateDimensionCheck(CodeExpression array, CodeExpression expectedSize)
        {
            CodeExpression actualSizeExpression = 
                new CodePropertyReferenceExpression(array, "Length");
            CodeConditionStatement result = new CodeConditionStatement();
            CodeExpression conditionExpression = 
                new CodeBinaryOperatorExpression(actualSizeExpression, CodeBinaryOperatorType.IdentityInequality, expectedSize);
            CodeExpression exceptionExpression = 
                new CodeObjectCreateExpression(typeof(ModifiedArrayDimensionException));
            result.Condition = conditionExpression;
            result.TrueStatements.Add(new CodeThrowExceptionStatement(exceptionExpression));
            return result;
        }

        /// <summary>
        /// Builds the types from the innermost level outward. For arrDim 3 and double, indices 0, 1
        /// and 2 hold double[][], double[] and double; arrDim 0 yields an empty array.
        /// </summary>
        private static CodeTypeReference[] GetElementTypes(
            CodeTypeReference elementType, 
            int arrDim
            )
        {
            CodeTypeReference[] result = new CodeTypeReference[arrDim];
            for (int i = arrDim - 1; i >= 0; i--)
            {
                if (i == arrDim - 1)
                {
                    result[i] = elementType;
                }
                else
                {
                    result[i] = new CodeTypeReference(result[i + 1], 1);
                }
            }
            return result;
        }

        /// <summary>
        /// One GetElementTypes result per input type, indexed as [variable][level].
        /// </summary>
        private static CodeTypeReference[][] GetElementTypeSets(
            CodeTypeReference[] elementTypes, 
            int arrDim
            )
        {
            CodeTypeReference[][] results = new CodeTypeReference[elementTypes.Length][];
            for (int i = 0; i < elementTypes.Length; i++)
            {
                results[i] = GetElementTypes(elementTypes[i], arrDim);
            }
            return results;
        }
    }
}
