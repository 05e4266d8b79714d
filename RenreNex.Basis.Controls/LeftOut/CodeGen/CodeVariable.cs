/*
 * Turns one model variable into CodeDom output: a field declaration, the statements that fill and
 * refill that field, array initialization, and accessors that later generated code reads through.
 * CodeVariable pairs a ModelVariable with a CodeSource. The ModelVariable gives kind, id, array
 * layout and storage mode, and the CodeSource gives the values copied in and answers type and name
 * queries. Field-stored variables get a field named from the id. The fill step allocates arrays
 * through the layout, and later copy steps write into them. The nested ForwardingAccessor returns
 * that field or one element of it, or forwards to the overridable target accessors.
 */
namespace CodeGen
{
    /// <summary>
    /// Every emitting method tests the kind in its own if-chain, then storage mode, then array
    /// layout, and rebuilds the field name and type itself. Adding a kind or changing the name
    /// means changing each chain, GetFieldType, the ToExpression overloads and ForwardingAccessor
    /// together. A variable whose storage mode is not Field declares nothing and has nothing
    /// written. Numeric reads of it then go to the target accessor.
    /// </summary>
    public class CodeVariable : CodeVariableBase
    {
        /// <summary>
        /// Null only after the source-only constructor. Its type drives every kind test, its id
        /// names the field, and its definition gives the array layout and storage mode. All of
        /// these are read again on each call, not cached.
        /// </summary>
        ModelVariable variable;
        /// <summary>
        /// Supplies the values the fill step copies in and the default targets that
        /// ForwardingAccessor forwards to. It also gives all descriptor, type and constant answers.
        /// GetOwner and ToString expose it directly.
        /// </summary>
        CodeSource source;

        /// <summary>
        /// Keeps the model variable for type, id, layout and storage mode, and the source for
        /// everything the generated code reads.
        /// </summary>
        public CodeVariable(ModelVariable variable, CodeSource source)
        {
            // Neither argument is checked here. A null surfaces only on first use, as a
            // NullReferenceException from whichever member reads it.
            this.variable = variable;
            this.source = source;
        }
        
        /// <summary>
        /// This constructor leaves variable null. Every member that reads variable, including all
        /// the emitting ones and the accessors, then throws NullReferenceException. Only the
        /// members that forward to source alone stay usable.
        /// </summary>
        public CodeVariable(CodeSource source)
        {
            // Nothing outside the two constructors assigns variable, so it stays null for the life
            // of an object built this way.
            variable = null;
            this.source = source;
        }
        
        /// <summary>
        /// Always produces a ScalarCodeVariable over the wrapped source, whatever the target's
        /// scope.
        /// </summary>
        public override CodeElement Wrap(ModelVariable target)
        {
            // The new element gets target, not this variable, together with the source wrapped for
            // target. Whether this variable is stored or laid out as an array has no effect on the
            // result.
            return new ScalarCodeVariable(target, source.Wrap(target));
        }
        
        /// <summary>
        /// A non-local target stays a CodeVariable, keeping field-backed behaviour. A local one
        /// becomes a ScalarCodeVariable. In both cases the source is wrapped with WrapChecked.
        /// </summary>
        public override CodeElement WrapChecked(ModelVariable target)
        {
            // Only scope decides the class of the result. Storage mode and array layout of target
            // are not looked at here. A non-local target that is not field-stored still becomes a
            // CodeVariable, which then declares no field of its own.
            if (target.GetScope() != VariableScope.Local)
            {
                // The new CodeVariable names its field from target's id, so it declares and fills
                // a field separate from this one.
                return new CodeVariable(target, source.WrapChecked(target));
            } else
            {
                return new ScalarCodeVariable(target, source.WrapChecked(target));
            }
        }
        
        /// <summary>
        /// The descriptor, type, element, name and constant queries answer from source alone and
        /// never read variable.
        /// </summary>
        public override VariableDescriptor GetDescriptor()
        {
            // None of these forwarders reads storage mode. They answer the same way for a stored
            // and a non-stored variable.
            return source.GetDescriptor();
        }
        
        public override VariableType GetTypeInfo()
        {
            return source.GetTypeInfo();
        }
        
        public override VariableType GetElementInfo()
        {
            return source.GetElementInfo();
        }
        
        public override string ResolveName(string name)
        {
            return source.ResolveName(name);
        }
        
        /// <summary>
        /// The nullable answer comes from source unchanged. A field-stored variable therefore
        /// reports the same constant, or none, as its source would on its own.
        /// </summary>
        public override double? TryGetDouble()
        {
            return source.TryGetDouble();
        }
        
        public override int? TryGetInt()
        {
            return source.TryGetInt();
        }
        
        /// <summary>
        /// A reference variable reads its value from the referenced variable's source instead of
        /// its own. Only the numeric branch of AddAssignmentStatement goes through here; the object
        /// kinds below read from source directly.
        /// </summary>
        ICodeAccessor GetSourceAccessor()
        {
            // IsReference and the referenced variable are read on every call. The choice follows
            // the model as it stands when statements are emitted, not when this object was built.
            if (!variable.IsReference())
            {
                return source.CreateAccessor();
            } else
            {
                // This method follows one step itself, and the referenced variable's source then
                // builds the accessor. Whether that source forwards any further is its own
                // concern.
                return variable.GetReferencedVariable().GetSource().CreateAccessor();
            }
        }
        
        /// <summary>
        /// Indexed form of GetSourceAccessor. The same indices go to whichever source is chosen, so
        /// a referenced variable must accept this variable's index shape.
        /// </summary>
        ICodeAccessor GetIndexedSourceAccessor(System.CodeDom.CodeExpression[] indices)
        {
            // As in the scalar form, the choice between own and referenced source is made anew on
            // each call.
            if (!variable.IsReference())
            {
                return source.CreateIndexedAccessor(indices);
            } else
            {
                // The referenced source receives this variable's indices exactly as given, so it
                // has to accept them in that form.
                return variable.GetReferencedVariable().GetSource().CreateIndexedAccessor(indices);
            }
        }
        
        /// <summary>
        /// By default this is the source's own accessor, not the referenced variable's.
        /// ForwardingAccessor delegates here for values it does not read from the field.
        /// AddIndexedAssignment and AddStoreStatement copy from here too, so an override changes
        /// both.
        /// </summary>
        public virtual ICodeAccessor GetDefaultTarget()
        {
            // Calling source here, and not this.CreateAccessor, keeps forwarding finite. A
            // ForwardingAccessor over a non-stored double calls back into this method. If this
            // returned another ForwardingAccessor over the same variable, the calls would never
            // end. Any override must keep that property.
            return source.CreateAccessor();
        }
        
        /// <summary>
        /// Indexed counterpart of GetDefaultTarget. It is also virtual, and the same two consumers
        /// see any override.
        /// </summary>
        public virtual ICodeAccessor GetIndexedTarget(System.CodeDom.CodeExpression[] indices)
        {
            // The same recursion rule holds for the indexed path. An override must not return an
            // accessor that forwards back to this variable with the same indices.
            return source.CreateIndexedAccessor(indices);
        }
        
        /// <summary>
        /// Hands out a ForwardingAccessor over this variable. Readers then see the generated field
        /// when the variable is stored, and the target otherwise.
        /// </summary>
        public override ICodeAccessor CreateAccessor()
        {
            // Each call creates a new accessor that holds only this variable and, for the indexed
            // form, the indices. Kind, storage and layout are read when one of the accessor's
            // members is used, not at creation.
            return new ForwardingAccessor(this);
        }
        
        /// <summary>
        /// Indices are kept as given; ForwardingAccessor uses them only when the variable has an
        /// array layout.
        /// </summary>
        public override ICodeAccessor CreateIndexedAccessor(System.CodeDom.CodeExpression[] indices)
        {
            // Passing null indices gives the same accessor CreateAccessor builds, because the
            // single-argument ForwardingAccessor constructor forwards null to this one.
            return new ForwardingAccessor(this, indices);
        }
        
        /// <summary>
        /// Declares at most one field, and only when the storage mode is Field. The field's type
        /// follows GetFieldType, wrapped by the array layout when there is one. Function, array,
        /// table and state kinds never get a field here. Any other non-double kind outside the
        /// listed branches throws.
        /// </summary>
        public override void AddFieldDeclaration(System.CodeDom.CodeTypeMemberCollection members, GenerationContext context)
        {
            // The kind is read once per call. The branches test it in a fixed order, so a type
            // that answered true to two predicates would take the first branch that matches.
            VariableType variableType = variable.GetVariableType();
            // Entry depends only on IsDouble. GetFieldType checks boolean and integer first, so a
            // type that also answers IsBoolean or IsInteger gets a bool or int field. ToExpression
            // and ForwardingAccessor use the same order, so the stored form matches the field.
            if (variableType.IsDouble())
            {
                // A storage mode other than Field declares nothing here. The fill and copy methods
                // below skip such a variable for the same reason.
                if (IsFieldStored())
                {
                    // The element type is computed before the layout test, so one reference serves
                    // both the scalar field and the element of an array field.
                    System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                    // With an array layout, the field holds the layout's array type over the
                    // element type rather than a single value.
                    if (variable.GetDefinition().GetArrayLayout() != null)
                    {
                        // The element type goes in and the layout returns the array type, so rank
                        // and shape are the layout's choice alone. GetIndexedFieldReference asks
                        // the same layout to index the field, which keeps declaration and element
                        // access in step.
                        fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                    }
                    
                    // No Attributes and no InitExpression are set, so the field keeps CodeDom's
                    // default member attributes and has no initializer. Its first value comes from
                    // the fill that AddAssignmentStatement emits.
                    System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                    // The "var" plus id pattern is repeated in GetFieldReference and
                    // GetIndexedFieldReference. Changing it here alone leaves generated code
                    // referring to a field that was never declared.
                    field.Name = "var" + variable.GetId().ToString();
                    // For a scalar this is GetFieldType's result as is. With a layout it is the
                    // layout's array of that type.
                    field.Type = fieldType;
                    // Nothing checks for an existing member. Calling this twice for the same
                    // variable adds two fields with the same name to the collection.
                    members.Add(field);
                }
            }
            else if (!variableType.IsFunction() && !variableType.IsArray() && !variableType.IsTable() && !variableType.IsState())
            {
                // Both block kinds share this branch but not a field type. GetFieldType gives the
                // transact block a Block whose output is a transact, and the terminating block one
                // whose output is FSharp Unit.
                if (variableType.IsTransactBlock() || variableType.IsTerminatingBlock())
                {
                    if (IsFieldStored())
                    {
                        System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                        if (variable.GetDefinition().GetArrayLayout() != null)
                        {
                            fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                        }
                        
                        System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                        field.Name = "var" + variable.GetId().ToString();
                        field.Type = fieldType;
                        members.Add(field);
                    }
                }
                else if (variableType.IsGenerator())
                {
                    // Each branch from here on repeats the double branch step for step. Only the
                    // kind test changes, and GetFieldType supplies the element type that the
                    // layout may wrap.
                    if (IsFieldStored())
                    {
                        System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                        if (variable.GetDefinition().GetArrayLayout() != null)
                        {
                            fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                        }
                        
                        System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                        field.Name = "var" + variable.GetId().ToString();
                        field.Type = fieldType;
                        members.Add(field);
                    }
                }
                else if (variableType.IsArrivalStream())
                {
                    if (IsFieldStored())
                    {
                        System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                        if (variable.GetDefinition().GetArrayLayout() != null)
                        {
                            fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                        }
                        
                        System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                        field.Name = "var" + variable.GetId().ToString();
                        field.Type = fieldType;
                        members.Add(field);
                    }
                }
                else if (variableType.IsArrivalSignal())
                {
                    if (IsFieldStored())
                    {
                        System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                        if (variable.GetDefinition().GetArrayLayout() != null)
                        {
                            fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                        }
                        
                        System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                        field.Name = "var" + variable.GetId().ToString();
                        field.Type = fieldType;
                        members.Add(field);
                    }
                }
                else if (variableType.IsSimulation())
                {
                    if (IsFieldStored())
                    {
                        System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                        if (variable.GetDefinition().GetArrayLayout() != null)
                        {
                            fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                        }
                        
                        System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                        field.Name = "var" + variable.GetId().ToString();
                        field.Type = fieldType;
                        members.Add(field);
                    }
                }
                else if (variableType.IsUnit())
                {
                    if (IsFieldStored())
                    {
                        System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                        if (variable.GetDefinition().GetArrayLayout() != null)
                        {
                            fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                        }
                        
                        System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                        field.Name = "var" + variable.GetId().ToString();
                        field.Type = fieldType;
                        members.Add(field);
                    }
                }
                else if (variableType.IsAction())
                {
                    // Action sits after unit in this chain but last in GetFieldType. Since every
                    // branch performs the same steps, the order only decides anything if a type
                    // answered two predicates.
                    if (IsFieldStored())
                    {
                        System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                        if (variable.GetDefinition().GetArrayLayout() != null)
                        {
                            fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                        }
                        
                        System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                        field.Name = "var" + variable.GetId().ToString();
                        field.Type = fieldType;
                        members.Add(field);
                    }
                }
                else if (variableType.IsQueue())
                {
                    // Queue, facility, storage and match chain fields are FSharpRef cells. The
                    // declared field holds the cell, so whatever the fill step assigns must be
                    // such a cell.
                    if (IsFieldStored())
                    {
                        System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                        if (variable.GetDefinition().GetArrayLayout() != null)
                        {
                            fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                        }
                        
                        System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                        field.Name = "var" + variable.GetId().ToString();
                        field.Type = fieldType;
                        members.Add(field);
                    }
                }
                else if (variableType.IsFacility())
                {
                    if (IsFieldStored())
                    {
                        System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                        if (variable.GetDefinition().GetArrayLayout() != null)
                        {
                            fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                        }
                        
                        System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                        field.Name = "var" + variable.GetId().ToString();
                        field.Type = fieldType;
                        members.Add(field);
                    }
                }
                else if (variableType.IsStorage())
                {
                    if (IsFieldStored())
                    {
                        System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                        if (variable.GetDefinition().GetArrayLayout() != null)
                        {
                            fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                        }
                        
                        System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                        field.Name = "var" + variable.GetId().ToString();
                        field.Type = fieldType;
                        members.Add(field);
                    }
                }
                else if (variableType.IsMatchChain())
                {
                    if (IsFieldStored())
                    {
                        System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                        if (variable.GetDefinition().GetArrayLayout() != null)
                        {
                            fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                        }
                        
                        System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                        field.Name = "var" + variable.GetId().ToString();
                        field.Type = fieldType;
                        members.Add(field);
                    }
                }
                else if (variableType.IsIntSamplingStats())
                {
                    // The four statistics kinds are the only object kinds that
                    // AddIndexedAssignment and AddStoreStatement write again. All the other object
                    // kinds are written only by AddAssignmentStatement.
                    if (IsFieldStored())
                    {
                        System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                        if (variable.GetDefinition().GetArrayLayout() != null)
                        {
                            fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                        }
                        
                        System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                        field.Name = "var" + variable.GetId().ToString();
                        field.Type = fieldType;
                        members.Add(field);
                    }
                }
                else if (variableType.IsDoubleSamplingStats())
                {
                    if (IsFieldStored())
                    {
                        System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                        if (variable.GetDefinition().GetArrayLayout() != null)
                        {
                            fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                        }
                        
                        System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                        field.Name = "var" + variable.GetId().ToString();
                        field.Type = fieldType;
                        members.Add(field);
                    }
                }
                else if (variableType.IsIntTimingStats())
                {
                    if (IsFieldStored())
                    {
                        System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                        if (variable.GetDefinition().GetArrayLayout() != null)
                        {
                            fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                        }
                        
                        System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                        field.Name = "var" + variable.GetId().ToString();
                        field.Type = fieldType;
                        members.Add(field);
                    }
                }
                else if (variableType.IsDoubleTimingStats())
                {
                    if (IsFieldStored())
                    {
                        System.CodeDom.CodeTypeReference fieldType = GetFieldType();
                        if (variable.GetDefinition().GetArrayLayout() != null)
                        {
                            fieldType = variable.GetDefinition().GetArrayLayout().MakeArrayType(fieldType);
                        }
                        
                        System.CodeDom.CodeMemberField field = new System.CodeDom.CodeMemberField();
                        field.Name = "var" + variable.GetId().ToString();
                        field.Type = fieldType;
                        members.Add(field);
                    }
                }
                else
                {
                    // A new non-double kind must gain a branch here as well as in GetFieldType,
                    // AddAssignmentStatement and AddInitialization; otherwise it ends at one of
                    // these throws.
                    throw new System.InvalidOperationException();
                }
            }
        }
        
        /// <summary>
        /// Only a scalar, field-stored double accepts a caller-supplied expression, and the
        /// expression is assigned unchanged, with no conversion. A non-stored double emits nothing.
        /// An array layout, or any non-double kind, throws.
        /// </summary>
        public virtual void AddAssignment(System.CodeDom.CodeStatementCollection statements, System.CodeDom.CodeExpression expression)
        {
            // The kind test comes before the storage test. A non-double therefore throws even when
            // it is not field-stored, while a non-stored double returns with nothing emitted.
            if (variable.GetVariableType().IsDouble())
            {
                if (IsFieldStored())
                {
                    if (variable.GetDefinition().GetArrayLayout() == null)
                    {
                        System.CodeDom.CodeExpression target = GetFieldReference();
                        // The expression is neither converted nor checked against the field type.
                        // The caller must supply one that fits the bool, int or double type
                        // GetFieldType gave this variable.
                        System.CodeDom.CodeExpression value = expression;
                        // CodeAssignStatement puts target on the left, so the generated line reads
                        // this.varN = expression.
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        // A single expression carries no index, so an array field throws here.
                        // Arrays are written by the loops in AddAssignmentStatement,
                        // AddIndexedAssignment and AddStoreStatement.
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
        /// Emits the assignment that fills each stored field from the source. For an array layout,
        /// the assignment sits inside the allocation loop. Function, array, table and state kinds
        /// emit nothing, and non-stored variables emit nothing.
        /// </summary>
        public override void AddAssignmentStatement(System.CodeDom.CodeStatementCollection statements, GenerationContext context)
        {
            // Fills each stored field from the source. AddIndexedAssignment and AddStoreStatement
            // copy from the default target instead. This is the only emitting method that reads
            // the source directly, so overriding GetDefaultTarget leaves this first fill
            // unchanged.
            VariableType variableType = variable.GetVariableType();
            if (variableType.IsDouble())
            {
                if (IsFieldStored())
                {
                    if (variable.GetDefinition().GetArrayLayout() == null)
                    {
                        System.CodeDom.CodeExpression target = GetFieldReference();
                        // ToExpression picks the accessor member from this variable's own type,
                        // not from what the accessor would prefer to return.
                        System.CodeDom.CodeExpression value = ToExpression((INumericAccessor)GetSourceAccessor());
                        // Example: for a scalar stored double with id 9, the statement is
                        // this.var9 = X. X is the source accessor's raw, handle or value
                        // expression, as ToExpression picks it.
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        // Unlike the plain loop used by AddIndexedAssignment and
                        // AddStoreStatement, the allocation loop receives the field reference and
                        // its element type. This is the only emitting step that hands the layout
                        // enough to create the array before filling it.
                        ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                        // The loop supplies its own index expressions. The same array indexes both
                        // the field element and the source accessor, so the source element at
                        // given indices fills the field element at the same indices.
                        System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                        System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression value = ToExpression((INumericAccessor)GetIndexedSourceAccessor(indices));
                        // The assignment goes into the loop body before ToStatements is called, so
                        // it is emitted inside the loop the layout builds.
                        loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                        // AddRange appends after any statements already collected. The generated
                        // code fills this variable at that point in the caller's sequence.
                        statements.AddRange(loop.ToStatements());
                    }
                }
            }
            else if (!variableType.IsFunction() && !variableType.IsArray() && !variableType.IsTable() && !variableType.IsState())
            {
                // The object kinds below follow one pattern. A scalar field is assigned from
                // source.CreateAccessor, and an array from source.CreateIndexedAccessor inside the
                // allocation loop. Each value is cast to the accessor interface of that kind.
                if (variableType.IsTransactBlock() || variableType.IsTerminatingBlock())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            // The object kinds read from source directly, so a reference variable
                            // of one of these kinds takes its own source here, not the referenced
                            // one.
                            System.CodeDom.CodeExpression value = ToExpression((IBlockAccessor)source.CreateAccessor());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            // The same allocation loop as in the double branch, given this kind's
                            // element type from GetFieldType, so the array is typed with the block
                            // type.
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            // The source receives the layout's loop indices unchanged, so it has
                            // to accept that index shape.
                            System.CodeDom.CodeExpression value = ToExpression((IBlockAccessor)source.CreateIndexedAccessor(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsGenerator())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            // The cast to IGeneratorAccessor throws InvalidCastException if the
                            // source's accessor lacks that interface. A ForwardingAccessor from
                            // another CodeVariable always implements it.
                            System.CodeDom.CodeExpression value = ToExpression((IGeneratorAccessor)source.CreateAccessor());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            // Generators allocate and fill in one loop, as doubles do. Here
                            // GetFieldType gives the GeneratorBlock type as the element.
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IGeneratorAccessor)source.CreateIndexedAccessor(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsArrivalStream())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            // Streams copy through the size member. When the source is a
                            // ForwardingAccessor, that member yields the other variable's field,
                            // so one stream field can be filled from another.
                            System.CodeDom.CodeExpression value = ToExpression((IStreamAccessor)source.CreateAccessor());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IStreamAccessor)source.CreateIndexedAccessor(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsArrivalSignal())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            System.CodeDom.CodeExpression value = ToExpression((ISignalAccessor)source.CreateAccessor());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((ISignalAccessor)source.CreateIndexedAccessor(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsSimulation())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            // The simulation field is typed as Simulation over FSharp Unit. The
                            // assigned value is the source's initial expression, used as is.
                            System.CodeDom.CodeExpression value = ToExpression((ISimulationAccessor)source.CreateAccessor());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((ISimulationAccessor)source.CreateIndexedAccessor(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsUnit())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            // Unit and action fields share the FSharp Unit type, but each is
                            // filled through its own interface and member: limit here, min for
                            // action.
                            System.CodeDom.CodeExpression value = ToExpression((IUnitAccessor)source.CreateAccessor());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IUnitAccessor)source.CreateIndexedAccessor(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsAction())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            // Action fields are FSharp Unit like unit fields, but the source is
                            // cast to IActionAccessor and read through its min member.
                            System.CodeDom.CodeExpression value = ToExpression((IActionAccessor)source.CreateAccessor());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IActionAccessor)source.CreateIndexedAccessor(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsQueue())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            // The value must already be an FSharpRef cell to match the declared
                            // type. Nothing here wraps a queue into a cell.
                            System.CodeDom.CodeExpression value = ToExpression((IQueueAccessor)source.CreateAccessor());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IQueueAccessor)source.CreateIndexedAccessor(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsFacility())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            // Total is read here, not sum. On a ForwardingAccessor source, total
                            // is the field, while sum forwards to that variable's target.
                            System.CodeDom.CodeExpression value = ToExpression((IFacilityAccessor)source.CreateAccessor());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IFacilityAccessor)source.CreateIndexedAccessor(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsStorage())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            // Mean is read, not variance. On a ForwardingAccessor source, mean is
                            // the field, while variance forwards to the target.
                            System.CodeDom.CodeExpression value = ToExpression((IStorageAccessor)source.CreateAccessor());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IStorageAccessor)source.CreateIndexedAccessor(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsMatchChain())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            // Match chain fields are FSharpRef cells, so the value read through
                            // rate must already be such a cell.
                            System.CodeDom.CodeExpression value = ToExpression((IMatchChainAccessor)source.CreateAccessor());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IMatchChainAccessor)source.CreateIndexedAccessor(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsIntSamplingStats())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            // The four statistics kinds fill exactly as the other object kinds do.
                            // They differ only afterwards, in being copied again by
                            // AddIndexedAssignment and AddStoreStatement.
                            System.CodeDom.CodeExpression value = ToExpression((IIntSamplingStatsAccessor)source.CreateAccessor());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IIntSamplingStatsAccessor)source.CreateIndexedAccessor(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsDoubleSamplingStats())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            System.CodeDom.CodeExpression value = ToExpression((IDoubleSamplingStatsAccessor)source.CreateAccessor());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IDoubleSamplingStatsAccessor)source.CreateIndexedAccessor(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsIntTimingStats())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            System.CodeDom.CodeExpression value = ToExpression((IIntTimingStatsAccessor)source.CreateAccessor());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IIntTimingStatsAccessor)source.CreateIndexedAccessor(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsDoubleTimingStats())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            System.CodeDom.CodeExpression value = ToExpression((IDoubleTimingStatsAccessor)source.CreateAccessor());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateAllocationLoop(GetFieldReference(), GetFieldType());
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IDoubleTimingStatsAccessor)source.CreateIndexedAccessor(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else
                {
                    // AddFieldDeclaration, AddInitialization and this method cover the same list
                    // of kinds. A kind outside that list therefore throws in all three.
                    throw new System.InvalidOperationException();
                }
            }
        }
        
        /// <summary>
        /// Only the double and the four statistics kinds are written. Block, generator, stream,
        /// signal, simulation, unit, queue, facility, storage, match chain and action kinds emit
        /// nothing here, and so do function, array, table and state. Any other kind throws.
        /// </summary>
        public override void AddIndexedAssignment(System.CodeDom.CodeStatementCollection statements, GenerationContext context, int phase)
        {
            // phase is used only to decide whether a constant is written. When a statement is
            // emitted, it is the same in every phase.
            VariableType variableType = variable.GetVariableType();
            if (variableType.IsDouble())
            {
                // Constant variables are written only in phase 0. In any later phase their
                // assignment is skipped and the field keeps the phase-0 value. Non-constant
                // variables are rewritten in every phase.
                if (IsFieldStored() && (phase == 0 || !variableType.IsConstant()))
                {
                    if (variable.GetDefinition().GetArrayLayout() == null)
                    {
                        System.CodeDom.CodeExpression target = GetFieldReference();
                        // The value is copied from GetDefaultTarget rather than GetSourceAccessor,
                        // so references are not followed unless an override does so.
                        System.CodeDom.CodeExpression value = ToExpression((INumericAccessor)GetDefaultTarget());
                        // Calling this twice with the same phase appends the same assignment
                        // twice. Nothing here tracks what was already emitted.
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        // CreateLoop gets neither the field nor its element type, so this loop
                        // cannot allocate anything. It only walks the layout and writes into the
                        // array the field already holds.
                        ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateLoop();
                        System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                        System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                        // GetIndexedTarget receives the loop's indices, so an override must accept
                        // the layout's index shape.
                        System.CodeDom.CodeExpression value = ToExpression((INumericAccessor)GetIndexedTarget(indices));
                        loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                        statements.AddRange(loop.ToStatements());
                    }
                }
            }
            else if (!variableType.IsFunction() && !variableType.IsArray() && !variableType.IsTable() && !variableType.IsState() && !variableType.IsTransactBlock() && !variableType.IsTerminatingBlock() && !variableType.IsGenerator() && !variableType.IsArrivalStream() && !variableType.IsArrivalSignal() && !variableType.IsSimulation() && !variableType.IsUnit() && !variableType.IsQueue() && !variableType.IsFacility() && !variableType.IsStorage() && !variableType.IsMatchChain() && !variableType.IsAction())
            {
                if (variableType.IsIntSamplingStats())
                {
                    // Statistics fields keep the same rule as doubles: a constant is written in
                    // phase 0 only, and a non-constant in every phase.
                    if (IsFieldStored() && (phase == 0 || !variableType.IsConstant()))
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            // By default GetDefaultTarget is the source's own accessor, cast here
                            // to the sampling interface. A reference variable is not followed on
                            // this path either.
                            System.CodeDom.CodeExpression value = ToExpression((IIntSamplingStatsAccessor)GetDefaultTarget());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateLoop();
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IIntSamplingStatsAccessor)GetIndexedTarget(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsDoubleSamplingStats())
                {
                    if (IsFieldStored() && (phase == 0 || !variableType.IsConstant()))
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            System.CodeDom.CodeExpression value = ToExpression((IDoubleSamplingStatsAccessor)GetDefaultTarget());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateLoop();
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IDoubleSamplingStatsAccessor)GetIndexedTarget(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsIntTimingStats())
                {
                    if (IsFieldStored() && (phase == 0 || !variableType.IsConstant()))
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            System.CodeDom.CodeExpression value = ToExpression((IIntTimingStatsAccessor)GetDefaultTarget());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateLoop();
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IIntTimingStatsAccessor)GetIndexedTarget(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsDoubleTimingStats())
                {
                    if (IsFieldStored() && (phase == 0 || !variableType.IsConstant()))
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            System.CodeDom.CodeExpression value = ToExpression((IDoubleTimingStatsAccessor)GetDefaultTarget());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateLoop();
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IDoubleTimingStatsAccessor)GetIndexedTarget(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else
                {
                    // Reached only by a kind that is neither double, one of the sixteen excluded
                    // kinds, nor one of the four statistics kinds.
                    throw new System.InvalidOperationException();
                }
            }
        }
        
        /// <summary>
        /// Behaves exactly like AddAssignment: scalar stored doubles only, the expression assigned
        /// unchanged, and nothing emitted for a non-stored double.
        /// </summary>
        public virtual void AddStoreAssignment(System.CodeDom.CodeStatementCollection statements, System.CodeDom.CodeExpression expression)
        {
            // The same order of checks as AddAssignment: kind, then storage, then layout. Both
            // methods are virtual, so a subclass can change one without the other even though by
            // default they emit the same statement.
            if (variable.GetVariableType().IsDouble())
            {
                if (IsFieldStored())
                {
                    if (variable.GetDefinition().GetArrayLayout() == null)
                    {
                        System.CodeDom.CodeExpression target = GetFieldReference();
                        System.CodeDom.CodeExpression value = expression;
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
        /// Covers the same kinds as AddIndexedAssignment but takes no phase. Constant variables are
        /// therefore rewritten on every call.
        /// </summary>
        public override void AddStoreStatement(System.CodeDom.CodeStatementCollection statements, GenerationContext context)
        {
            // Example: a stored constant double with id 5 emits this.var5 = V on every call, where
            // V is the default target's value. AddIndexedAssignment with phase 1 would emit
            // nothing for it.
            VariableType variableType = variable.GetVariableType();
            if (variableType.IsDouble())
            {
                if (IsFieldStored())
                {
                    if (variable.GetDefinition().GetArrayLayout() == null)
                    {
                        System.CodeDom.CodeExpression target = GetFieldReference();
                        // AddAssignmentStatement does not go through GetDefaultTarget. An override
                        // of it changes this copy but leaves the first fill unchanged.
                        System.CodeDom.CodeExpression value = ToExpression((INumericAccessor)GetDefaultTarget());
                        statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                    }
                    else
                    {
                        // The loop writes into the existing array. In generated code these
                        // statements have to run after the array has been created by the fill
                        // loop.
                        ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateLoop();
                        System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                        System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                        System.CodeDom.CodeExpression value = ToExpression((INumericAccessor)GetIndexedTarget(indices));
                        loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                        statements.AddRange(loop.ToStatements());
                    }
                }
            }
            else if (!variableType.IsFunction() && !variableType.IsArray() && !variableType.IsTable() && !variableType.IsState() && !variableType.IsTransactBlock() && !variableType.IsTerminatingBlock() && !variableType.IsGenerator() && !variableType.IsArrivalStream() && !variableType.IsArrivalSignal() && !variableType.IsSimulation() && !variableType.IsUnit() && !variableType.IsQueue() && !variableType.IsFacility() && !variableType.IsStorage() && !variableType.IsMatchChain() && !variableType.IsAction())
            {
                if (variableType.IsIntSamplingStats())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            System.CodeDom.CodeExpression value = ToExpression((IIntSamplingStatsAccessor)GetDefaultTarget());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateLoop();
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IIntSamplingStatsAccessor)GetIndexedTarget(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsDoubleSamplingStats())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            System.CodeDom.CodeExpression value = ToExpression((IDoubleSamplingStatsAccessor)GetDefaultTarget());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateLoop();
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IDoubleSamplingStatsAccessor)GetIndexedTarget(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsIntTimingStats())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            System.CodeDom.CodeExpression value = ToExpression((IIntTimingStatsAccessor)GetDefaultTarget());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateLoop();
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IIntTimingStatsAccessor)GetIndexedTarget(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else if (variableType.IsDoubleTimingStats())
                {
                    if (IsFieldStored())
                    {
                        if (variable.GetDefinition().GetArrayLayout() == null)
                        {
                            System.CodeDom.CodeExpression target = GetFieldReference();
                            System.CodeDom.CodeExpression value = ToExpression((IDoubleTimingStatsAccessor)GetDefaultTarget());
                            statements.Add(new System.CodeDom.CodeAssignStatement(target, value));
                        }
                        else
                        {
                            ArrayLoop loop = variable.GetDefinition().GetArrayLayout().CreateLoop();
                            System.CodeDom.CodeExpression[] indices = loop.GetIndices();
                            System.CodeDom.CodeExpression target = GetIndexedFieldReference(indices);
                            System.CodeDom.CodeExpression value = ToExpression((IDoubleTimingStatsAccessor)GetIndexedTarget(indices));
                            loop.GetBody().Add(new System.CodeDom.CodeAssignStatement(target, value));
                            statements.AddRange(loop.ToStatements());
                        }
                    }
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
        }
        
        /// <summary>
        /// Only stored fields with an array layout get statements here; scalars and non-stored
        /// variables produce nothing. Function, array, table and state kinds are skipped, and an
        /// unhandled kind throws.
        /// </summary>
        public override void AddInitialization(System.CodeDom.CodeStatementCollection statements, GenerationContext context)
        {
            // In every handled branch the chain below makes the same layout call. Its effect on
            // the kind is only to skip function, array, table and state, and to throw for the same
            // unhandled kinds as AddFieldDeclaration.
            VariableType variableType = variable.GetVariableType();
            if (variableType.IsDouble())
            {
                if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                {
                    // The layout builds the statements from the field reference alone, so the
                    // field must already be declared under the same "var" plus id name.
                    statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                }
            }
            else if (!variableType.IsFunction() && !variableType.IsArray() && !variableType.IsTable() && !variableType.IsState())
            {
                if (variableType.IsTransactBlock() || variableType.IsTerminatingBlock())
                {
                    if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                    {
                        // Each object branch calls CreateInitialization in the same way. The kind
                        // decides only whether the method throws, not what is emitted.
                        statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                    }
                }
                else if (variableType.IsGenerator())
                {
                    if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                    {
                        statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                    }
                }
                else if (variableType.IsArrivalStream())
                {
                    if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                    {
                        statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                    }
                }
                else if (variableType.IsArrivalSignal())
                {
                    if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                    {
                        statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                    }
                }
                else if (variableType.IsSimulation())
                {
                    if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                    {
                        statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                    }
                }
                else if (variableType.IsUnit())
                {
                    if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                    {
                        statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                    }
                }
                else if (variableType.IsQueue())
                {
                    if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                    {
                        statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                    }
                }
                else if (variableType.IsFacility())
                {
                    if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                    {
                        statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                    }
                }
                else if (variableType.IsStorage())
                {
                    if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                    {
                        statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                    }
                }
                else if (variableType.IsMatchChain())
                {
                    if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                    {
                        statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                    }
                }
                else if (variableType.IsAction())
                {
                    // Action is covered here too, after match chain, so the set of handled kinds
                    // matches AddFieldDeclaration's.
                    if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                    {
                        statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                    }
                }
                else if (variableType.IsIntSamplingStats())
                {
                    if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                    {
                        statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                    }
                }
                else if (variableType.IsDoubleSamplingStats())
                {
                    if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                    {
                        statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                    }
                }
                else if (variableType.IsIntTimingStats())
                {
                    if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                    {
                        statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                    }
                }
                else if (variableType.IsDoubleTimingStats())
                {
                    if (IsFieldStored() && variable.GetDefinition().GetArrayLayout() != null)
                    {
                        statements.AddRange(variable.GetDefinition().GetArrayLayout().CreateInitialization(GetFieldReference()));
                    }
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
        }
        
        public override string ToString()
        {
            // The text comes from source alone. Two CodeVariables over the same source print the
            // same, whatever their model variables are.
            return source.ToString();
        }
        
        public override CodeSource GetOwner()
        {
            // Returns this variable's own source even for a reference variable. GetSourceAccessor
            // and its indexed form are the only places that switch to the referenced variable's
            // source.
            return source;
        }
        
        /// <summary>
        /// This name must match the one AddFieldDeclaration declares: "var" followed by the
        /// variable id, so id 12 gives this.var12. Two variables with the same id in one generated
        /// type would collide on the same field.
        /// </summary>
        System.CodeDom.CodeExpression GetFieldReference()
        {
            // A new CodeDom expression is built on each call, so the result can go into several
            // statements without them sharing one node.
            return new System.CodeDom.CodeFieldReferenceExpression(new System.CodeDom.CodeThisReferenceExpression(), "var" + variable.GetId().ToString());
        }
        
        /// <summary>
        /// The layout turns the indices into an element reference. It must be the same layout whose
        /// MakeArrayType typed the field, or the indexing will not fit the declared array.
        /// </summary>
        System.CodeDom.CodeExpression GetIndexedFieldReference(System.CodeDom.CodeExpression[] indices)
        {
            // The name is built inline here rather than through GetFieldReference. A change to the
            // name pattern has to be made on this line as well.
            System.CodeDom.CodeExpression field = new System.CodeDom.CodeFieldReferenceExpression(new System.CodeDom.CodeThisReferenceExpression(), "var" + variable.GetId().ToString());
            // Throws NullReferenceException without a layout. Every caller first checks for one:
            // the emitting methods only call this in their array branches, and ForwardingAccessor
            // only when IsIndexed is true.
            return variable.GetDefinition().GetArrayLayout().MakeElementReference(indices, field);
        }
        
        /// <summary>
        /// Checked as boolean, then integer, then double, so a type that answers true to more than
        /// one takes the first match. Boolean fields take the raw form, integers the handle and
        /// doubles the value, matching bool, int and double in GetFieldType.
        /// </summary>
        System.CodeDom.CodeExpression ToExpression(INumericAccessor accessor)
        {
            // Every caller in this class calls this inside an IsDouble branch. For them the double
            // test below always matches, and the throw is not reached.
            VariableType variableType = variable.GetVariableType();
            if (variableType.IsBoolean())
            {
                // Example: a boolean-kind variable fed from a ForwardingAccessor of a stored
                // double with id 4 gets ToBoolean(this.var4).
                return accessor.GetRawExpression();
            }
            else if (variableType.IsInteger())
            {
                // An integer-kind variable asks for the handle form. A stored integer
                // ForwardingAccessor returns that as the bare field, and a stored double one as
                // ToInteger of its field.
                return accessor.GetHandleExpression();
            }
            else if (variableType.IsDouble())
            {
                return accessor.GetValueExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        /// <summary>
        /// Each object overload asks the accessor for one fixed member and checks the variable's
        /// type, not the accessor's. A mismatched kind throws InvalidOperationException; a wrong
        /// accessor type fails earlier, at the cast.
        /// </summary>
        System.CodeDom.CodeExpression ToExpression(IBlockAccessor accessor)
        {
            VariableType variableType = variable.GetVariableType();
            // Both block kinds read the default member. A terminating block can therefore be
            // filled from any accessor whose default expression has the terminating Block type.
            if (variableType.IsTransactBlock() || variableType.IsTerminatingBlock())
            {
                return accessor.GetDefaultExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        /// <summary>
        /// Each remaining overload maps one kind to one member: generator to length, stream to
        /// size, signal to capacity, simulation to initial, unit to limit, action to min, queue to
        /// max, facility to total, storage to mean and match chain to rate. The sampling stats go
        /// to ratio and offset, and the timing stats to scale and weight. For each of these,
        /// ForwardingAccessor returns the field itself.
        /// </summary>
        System.CodeDom.CodeExpression ToExpression(IGeneratorAccessor accessor)
        {
            if (variable.GetVariableType().IsGenerator())
            {
                return accessor.GetLengthExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        System.CodeDom.CodeExpression ToExpression(IStreamAccessor accessor)
        {
            if (variable.GetVariableType().IsArrivalStream())
            {
                return accessor.GetSizeExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        System.CodeDom.CodeExpression ToExpression(ISignalAccessor accessor)
        {
            if (variable.GetVariableType().IsArrivalSignal())
            {
                return accessor.GetCapacityExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        System.CodeDom.CodeExpression ToExpression(ISimulationAccessor accessor)
        {
            if (variable.GetVariableType().IsSimulation())
            {
                return accessor.GetInitialExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        System.CodeDom.CodeExpression ToExpression(IUnitAccessor accessor)
        {
            if (variable.GetVariableType().IsUnit())
            {
                return accessor.GetLimitExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        System.CodeDom.CodeExpression ToExpression(IActionAccessor accessor)
        {
            if (variable.GetVariableType().IsAction())
            {
                return accessor.GetMinExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        System.CodeDom.CodeExpression ToExpression(IQueueAccessor accessor)
        {
            if (variable.GetVariableType().IsQueue())
            {
                return accessor.GetMaxExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        System.CodeDom.CodeExpression ToExpression(IFacilityAccessor accessor)
        {
            if (variable.GetVariableType().IsFacility())
            {
                return accessor.GetTotalExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        System.CodeDom.CodeExpression ToExpression(IStorageAccessor accessor)
        {
            if (variable.GetVariableType().IsStorage())
            {
                return accessor.GetMeanExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        System.CodeDom.CodeExpression ToExpression(IMatchChainAccessor accessor)
        {
            if (variable.GetVariableType().IsMatchChain())
            {
                return accessor.GetRateExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        System.CodeDom.CodeExpression ToExpression(IIntSamplingStatsAccessor accessor)
        {
            if (variable.GetVariableType().IsIntSamplingStats())
            {
                return accessor.GetRatioExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        System.CodeDom.CodeExpression ToExpression(IDoubleSamplingStatsAccessor accessor)
        {
            if (variable.GetVariableType().IsDoubleSamplingStats())
            {
                return accessor.GetOffsetExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        System.CodeDom.CodeExpression ToExpression(IIntTimingStatsAccessor accessor)
        {
            if (variable.GetVariableType().IsIntTimingStats())
            {
                return accessor.GetScaleExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        System.CodeDom.CodeExpression ToExpression(IDoubleTimingStatsAccessor accessor)
        {
            if (variable.GetVariableType().IsDoubleTimingStats())
            {
                return accessor.GetWeightExpression();
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        /// <summary>
        /// The order and kinds here must line up with AddFieldDeclaration, because that method
        /// declares exactly this type, or an array of it.
        /// </summary>
        System.CodeDom.CodeTypeReference GetFieldType()
        {
            // The numeric kinds come first and map to System.Boolean, Int32 and Double; the object
            // kinds follow. Transact, generator, stream, signal and facility types all carry the
            // FSharpMap of string to object payload.
            VariableType variableType = variable.GetVariableType();
            if (variableType.IsBoolean())
            {
                // Boolean is tested first. A type answering both IsBoolean and IsDouble gets a
                // bool field, and ToExpression reads its raw form to match.
                return new System.CodeDom.CodeTypeReference(typeof(System.Boolean));
            }
            else if (variableType.IsInteger())
            {
                return new System.CodeDom.CodeTypeReference(typeof(System.Int32));
            }
            else if (variableType.IsDouble())
            {
                return new System.CodeDom.CodeTypeReference(typeof(System.Double));
            }
            else if (variableType.IsTransactBlock())
            {
                // Input and output are the same transact type, each carrying an FSharpMap<string,
                // object> payload, so the block passes transacts on.
                return new System.CodeDom.CodeTypeReference(typeof(Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, System.Object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, System.Object>>>));
            }
            else if (variableType.IsTerminatingBlock())
            {
                // The output is FSharp Unit, so nothing typed leaves this block.
                return new System.CodeDom.CodeTypeReference(typeof(Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, System.Object>>, Microsoft.FSharp.Core.Unit>));
            }
            else if (variableType.IsGenerator())
            {
                // GeneratorBlock has a single type argument: the same transact over the map
                // payload.
                return new System.CodeDom.CodeTypeReference(typeof(Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, System.Object>>>));
            }
            else if (variableType.IsArrivalStream())
            {
                // Streams and signals carry Arrival over the map payload rather than Transact, so
                // their field types differ from the block types.
                return new System.CodeDom.CodeTypeReference(typeof(Simulation.Qualeto.Stream<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, System.Object>>>));
            }
            else if (variableType.IsArrivalSignal())
            {
                return new System.CodeDom.CodeTypeReference(typeof(Simulation.Qualeto.Signal<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, System.Object>>>));
            }
            else if (variableType.IsSimulation())
            {
                // The simulation field is always Simulation over FSharp Unit, whatever the
                // variable's other properties.
                return new System.CodeDom.CodeTypeReference(typeof(Simulation.Qualeto.Simulation<Microsoft.FSharp.Core.Unit>));
            }
            else if (variableType.IsUnit())
            {
                return new System.CodeDom.CodeTypeReference(typeof(Microsoft.FSharp.Core.Unit));
            }
            else if (variableType.IsQueue())
            {
                // Queue, facility, storage and match chain fields are FSharpRef cells, F#'s
                // mutable reference type, rather than the objects themselves.
                return new System.CodeDom.CodeTypeReference(typeof(Microsoft.FSharp.Core.FSharpRef<Simulation.Qualeto.Blocks.Queue>));
            }
            else if (variableType.IsFacility())
            {
                // Facility is the only one of the four cell contents that is generic over the map
                // payload. Queue, storage and match chain are plain types.
                return new System.CodeDom.CodeTypeReference(typeof(Microsoft.FSharp.Core.FSharpRef<Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, System.Object>>>));
            }
            else if (variableType.IsStorage())
            {
                return new System.CodeDom.CodeTypeReference(typeof(Microsoft.FSharp.Core.FSharpRef<Simulation.Qualeto.Blocks.Storage>));
            }
            else if (variableType.IsMatchChain())
            {
                return new System.CodeDom.CodeTypeReference(typeof(Microsoft.FSharp.Core.FSharpRef<Simulation.Qualeto.Blocks.MatchChain>));
            }
            else if (variableType.IsIntSamplingStats())
            {
                // Each statistics field takes Int32 or Double as its type argument, following the
                // int or double prefix of its kind.
                return new System.CodeDom.CodeTypeReference(typeof(Simulation.Qualeto.SamplingStats<System.Int32>));
            }
            else if (variableType.IsDoubleSamplingStats())
            {
                return new System.CodeDom.CodeTypeReference(typeof(Simulation.Qualeto.SamplingStats<System.Double>));
            }
            else if (variableType.IsIntTimingStats())
            {
                return new System.CodeDom.CodeTypeReference(typeof(Simulation.Qualeto.TimingStats<System.Int32>));
            }
            else if (variableType.IsDoubleTimingStats())
            {
                return new System.CodeDom.CodeTypeReference(typeof(Simulation.Qualeto.TimingStats<System.Double>));
            }
            else if (variableType.IsAction())
            {
                // Action shares FSharp Unit with the unit kind, so both declare a field of the
                // same type.
                return new System.CodeDom.CodeTypeReference(typeof(Microsoft.FSharp.Core.Unit));
            }
            else
            {
                // Also reached by function, array, table and state kinds. AddFieldDeclaration and
                // the fill loops never ask for those, so this throw matters only for a new caller.
                throw new System.InvalidOperationException();
            }
        }
        
        /// <summary>
        /// Gives the same kind as GetArrayKind. The two differ only in requiring the absence or the
        /// presence of an array layout, and each throws otherwise.
        /// </summary>
        VariableKind GetScalarKind()
        {
            VariableKind kind = variable.GetVariableType().GetKind();
            // ForwardingAccessor.GetKind is the only caller. The kind is read before the layout
            // check but returned only when there is no layout.
            if (variable.GetDefinition().GetArrayLayout() == null)
            {
                return kind;
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        VariableKind GetArrayKind()
        {
            VariableKind kind = variable.GetVariableType().GetKind();
            // Through ForwardingAccessor.GetKind, this is reached only after IsIndexed has found a
            // layout, so that path never hits the throw below.
            if (variable.GetDefinition().GetArrayLayout() != null)
            {
                return kind;
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        
        /// <summary>
        /// Field is the only storage mode that gets a declared field, and every emitting method
        /// tests this before writing.
        /// </summary>
        bool IsFieldStored()
        {
            // Any StorageMode other than Field counts as not stored.
            return variable.GetDefinition().GetStorageMode() == StorageMode.Field;
        }
        
        /// <summary>
        /// Implements every accessor interface, so one object can stand in for any kind. Each
        /// member checks the kind first and throws InvalidOperationException on a mismatch, instead
        /// of leaving the caller's cast to fail.
        /// </summary>
        protected class ForwardingAccessor : INumericAccessor, ICodeAccessor, IFunctionAccessor, ILevelAccessor, ITableAccessor, IStateAccessor, IArrayAccessor, ITupleAccessor, IBlockAccessor, IGeneratorAccessor, IStreamAccessor, ISignalAccessor, ISimulationAccessor, IUnitAccessor, IActionAccessor, IQueueAccessor, IFacilityAccessor, IStorageAccessor, IIntSamplingStatsAccessor, IDoubleSamplingStatsAccessor, IIntTimingStatsAccessor, IDoubleTimingStatsAccessor, IMatchChainAccessor
        {
            /// <summary>
            /// Private members of CodeVariable, such as variable, GetFieldReference and
            /// GetScalarKind, are reached through this reference. A nested class is allowed to use
            /// them.
            /// </summary>
            CodeVariable owner;
            /// <summary>
            /// May be null. The caller's array is kept, not copied, so changes to its elements
            /// after construction show up in expressions built later.
            /// </summary>
            System.CodeDom.CodeExpression[] indices;

            /// <summary>
            /// Scalar form with null indices; on an array-laid-out variable it can only be used for
            /// members that never ask for the kind.
            /// </summary>
            public ForwardingAccessor(CodeVariable owner) : this(owner, null)
            {
            }
            
            /// <summary>
            /// The indices are stored exactly as given. An empty array still counts as indices for
            /// IsIndexed, unlike null.
            /// </summary>
            public ForwardingAccessor(CodeVariable owner, System.CodeDom.CodeExpression[] indices)
            {
                this.owner = owner;
                this.indices = indices;
            }
            
            /// <summary>
            /// An accessor counts as indexed only when it was given indices and the variable has an
            /// array layout. Indices handed to a scalar variable are ignored, and the accessor
            /// behaves exactly like the scalar one.
            /// </summary>
            bool IsIndexed()
            {
                return indices != null && owner.variable.GetDefinition().GetArrayLayout() != null;
            }
            
            bool IsStored()
            {
                // Asks the owner on every call. The numeric members branch on it, while the object
                // members return the field without asking.
                return owner.IsFieldStored();
            }
            
            /// <summary>
            /// On an array-laid-out variable with no indices, IsIndexed is false and GetScalarKind
            /// throws. So every kind-dependent member of a non-indexed accessor fails for array
            /// variables; those must be reached through CreateIndexedAccessor.
            /// </summary>
            VariableKind GetKind()
            {
                if (!IsIndexed())
                {
                    return owner.GetScalarKind();
                } else
                {
                    return owner.GetArrayKind();
                }
            }
            
            /// <summary>
            /// Delegation goes through the owner's virtual GetDefaultTarget and GetIndexedTarget,
            /// so a subclass override applies here as well.
            /// </summary>
            ICodeAccessor GetTarget()
            {
                if (!IsIndexed())
                {
                    // Every forwarding member calls GetKind before this. On an array variable
                    // without indices GetKind has already thrown, so this branch only serves
                    // scalar variables.
                    return owner.GetDefaultTarget();
                } else
                {
                    // With indices, the owner builds its indexed target from this accessor's own
                    // array.
                    return owner.GetIndexedTarget(indices);
                }
            }
            
            /// <summary>
            /// An indexed accessor yields one element through the layout; otherwise the whole field
            /// is referenced.
            /// </summary>
            System.CodeDom.CodeExpression GetReference()
            {
                if (!IsIndexed())
                {
                    // Without indices this is the whole field, for example this.var3.
                    return owner.GetFieldReference();
                } else
                {
                    // Indexed reads go through the layout's MakeElementReference with this
                    // accessor's indices.
                    return owner.GetIndexedFieldReference(indices);
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetValueExpression()
            {
                // GetKind runs before the storage test. An array variable read without indices
                // therefore throws even when it is not stored.
                VariableKind kind = GetKind();
                // Stored-ness is asked of the owner on every call, not fixed when the accessor was
                // created.
                if (IsStored())
                {
                    if (kind.IsBoolean())
                    {
                        return CodeConversions.ToDouble(GetRawExpression());
                    }
                    else if (kind.IsInteger())
                    {
                        return CodeConversions.ToDouble(GetHandleExpression());
                    }
                    else if (kind.IsDouble())
                    {
                        // For the double kind, this member is the one that returns the field
                        // itself; the other two convert from it.
                        return GetReference();
                    }
                    else
                    {
                        throw new System.InvalidOperationException();
                    }
                }
                else
                {
                    // A variable without its own field has no stored boolean or integer form here.
                    // Only the double kind forwards to the target; any other kind throws.
                    if (kind.IsDouble())
                    {
                        // The target must implement INumericAccessor or this cast throws
                        // InvalidCastException. With the default target it is the source's own
                        // accessor.
                        return ((INumericAccessor)GetTarget()).GetValueExpression();
                    }
                    else
                    {
                        throw new System.InvalidOperationException();
                    }
                }
            }
            
            /// <summary>
            /// For the double kind this goes through GetValueExpression, so overriding that member
            /// also changes this result. Example: a stored double variable with id 3 yields
            /// ToInteger(this.var3).
            /// </summary>
            public virtual System.CodeDom.CodeExpression GetHandleExpression()
            {
                VariableKind kind = GetKind();
                if (IsStored())
                {
                    if (kind.IsBoolean())
                    {
                        // Example: a stored boolean with id 2 gives ToInteger(this.var2).
                        return CodeConversions.ToInteger(GetRawExpression());
                    }
                    else if (kind.IsInteger())
                    {
                        // For the integer kind, this member is the one that returns the field
                        // itself; the raw and value members convert from it.
                        return GetReference();
                    }
                    else if (kind.IsDouble())
                    {
                        return CodeConversions.ToInteger(GetValueExpression());
                    }
                    else
                    {
                        throw new System.InvalidOperationException();
                    }
                }
                else
                {
                    if (kind.IsDouble())
                    {
                        // A non-stored double forwards to the target's handle member, so any
                        // integer conversion is done there.
                        return ((INumericAccessor)GetTarget()).GetHandleExpression();
                    }
                    else
                    {
                        throw new System.InvalidOperationException();
                    }
                }
            }
            
            /// <summary>
            /// Each numeric kind has exactly one of the three members that returns the field
            /// directly, and the other two convert from it, so the three never call each other in a
            /// cycle. Example: a stored integer with id 7 gives ToBoolean(this.var7) via
            /// GetHandleExpression.
            /// </summary>
            public virtual System.CodeDom.CodeExpression GetRawExpression()
            {
                VariableKind kind = GetKind();
                if (IsStored())
                {
                    if (kind.IsBoolean())
                    {
                        return GetReference();
                    }
                    else if (kind.IsInteger())
                    {
                        return CodeConversions.ToBoolean(GetHandleExpression());
                    }
                    else if (kind.IsDouble())
                    {
                        // Example: a stored double with id 4 gives ToBoolean(this.var4), by way of
                        // GetValueExpression.
                        return CodeConversions.ToBoolean(GetValueExpression());
                    }
                    else
                    {
                        throw new System.InvalidOperationException();
                    }
                }
                else
                {
                    if (kind.IsDouble())
                    {
                        return ((INumericAccessor)GetTarget()).GetRawExpression();
                    }
                    else
                    {
                        throw new System.InvalidOperationException();
                    }
                }
            }
            
            /// <summary>
            /// Table, state, level, function and array members always forward to the target and
            /// never touch a field. AddFieldDeclaration gives function, array, table and state
            /// kinds no field to read.
            /// </summary>
            public virtual System.CodeDom.CodeExpression GetCountExpression()
            {
                // GetKind is still called, so an array variable needs indices for table members as
                // well.
                if (GetKind().IsTable())
                {
                    return ((ITableAccessor)GetTarget()).GetCountExpression();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetFlagExpression(bool flag)
            {
                if (GetKind().IsTable())
                {
                    // The flag goes to the target unchanged; this accessor decides nothing from
                    // it.
                    return ((ITableAccessor)GetTarget()).GetFlagExpression(flag);
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetStateExpression()
            {
                if (GetKind().IsState())
                {
                    return ((IStateAccessor)GetTarget()).GetStateExpression();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression SetStateExpression(bool flag)
            {
                if (GetKind().IsState())
                {
                    // The setter members return whatever expression the target builds. This
                    // accessor adds no statements of its own.
                    return ((IStateAccessor)GetTarget()).SetStateExpression(flag);
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetFlagState()
            {
                if (GetKind().IsState())
                {
                    return ((IStateAccessor)GetTarget()).GetFlagState();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression SetFlagState(bool flag)
            {
                if (GetKind().IsState())
                {
                    return ((IStateAccessor)GetTarget()).SetFlagState(flag);
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetCurrentExpression()
            {
                if (GetKind().IsLevel())
                {
                    // Both level members forward to the target and never read a field.
                    return ((ILevelAccessor)GetTarget()).GetCurrentExpression();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetNextExpression()
            {
                if (GetKind().IsLevel())
                {
                    return ((ILevelAccessor)GetTarget()).GetNextExpression();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            /// <summary>
            /// The arguments are passed through untouched; this accessor neither evaluates nor
            /// converts them.
            /// </summary>
            public virtual System.CodeDom.CodeExpression GetIndexedValue(INumericAccessor[] arguments)
            {
                if (GetKind().IsFunction())
                {
                    return ((IFunctionAccessor)GetTarget()).GetIndexedValue(arguments);
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            /// <summary>
            /// elementIndices are separate from this accessor's own indices. The target may already
            /// be an indexed one when the variable has an array layout.
            /// </summary>
            public virtual ICodeAccessor CreateIndexedTarget(System.CodeDom.CodeExpression[] elementIndices)
            {
                if (GetKind().IsArray())
                {
                    return ((IArrayAccessor)GetTarget()).CreateIndexedTarget(elementIndices);
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            /// <summary>
            /// Tuple members are allowed for any CompositeKind instance. The check is on the
            /// runtime type of the kind, not on a kind predicate.
            /// </summary>
            public virtual ICodeAccessor GetFirstTarget()
            {
                if (GetKind() is CompositeKind)
                {
                    // Only the kind is checked here. The target must implement ITupleAccessor or
                    // the cast throws.
                    return ((ITupleAccessor)GetTarget()).GetFirstTarget();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual ICodeAccessor GetSecondTarget()
            {
                if (GetKind() is CompositeKind)
                {
                    return ((ITupleAccessor)GetTarget()).GetSecondTarget();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual ICodeAccessor GetThirdTarget()
            {
                if (GetKind() is CompositeKind)
                {
                    return ((ITupleAccessor)GetTarget()).GetThirdTarget();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual ICodeAccessor GetFourthTarget()
            {
                if (GetKind() is CompositeKind)
                {
                    // The check does not count the parts of the composite. Whether a fourth target
                    // exists is up to the target accessor.
                    return ((ITupleAccessor)GetTarget()).GetFourthTarget();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            /// <summary>
            /// The object kinds answer with the field itself, or with one element of it when
            /// indexed. This is the same member that ToExpression asks for, so one CodeVariable's
            /// field can be copied straight from another's accessor.
            /// </summary>
            public virtual System.CodeDom.CodeExpression GetDefaultExpression()
            {
                VariableKind kind = GetKind();
                if (kind.IsTransactBlock() || kind.IsTerminatingBlock())
                {
                    // No storage test is made for object kinds. The field reference is returned
                    // whatever the storage mode.
                    return GetReference();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetLengthExpression()
            {
                if (GetKind().IsGenerator())
                {
                    // The generator, stream, signal, simulation, unit and action members below
                    // share one shape: a single kind test, then the field or one element of it.
                    return GetReference();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetSizeExpression()
            {
                if (GetKind().IsArrivalStream())
                {
                    return GetReference();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetCapacityExpression()
            {
                if (GetKind().IsArrivalSignal())
                {
                    return GetReference();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetInitialExpression()
            {
                if (GetKind().IsSimulation())
                {
                    return GetReference();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetLimitExpression()
            {
                if (GetKind().IsUnit())
                {
                    return GetReference();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetMinExpression()
            {
                if (GetKind().IsAction())
                {
                    return GetReference();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetMaxExpression()
            {
                if (GetKind().IsQueue())
                {
                    // Returns the FSharpRef cell field itself, not the queue inside it. Reading
                    // the cell's content is left to the code that uses the expression.
                    return GetReference();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetTotalExpression()
            {
                if (GetKind().IsFacility())
                {
                    return GetReference();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            /// <summary>
            /// Sum forwards to the target, while GetTotalExpression on the same facility returns
            /// the generated field. The two can therefore read from different places.
            /// </summary>
            public virtual System.CodeDom.CodeExpression GetSumExpression()
            {
                if (GetKind().IsFacility())
                {
                    return ((IFacilityAccessor)GetTarget()).GetSumExpression();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetMeanExpression()
            {
                if (GetKind().IsStorage())
                {
                    return GetReference();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            /// <summary>
            /// Variance forwards to the target, while GetMeanExpression on the same storage returns
            /// the generated field.
            /// </summary>
            public virtual System.CodeDom.CodeExpression GetVarianceExpression()
            {
                if (GetKind().IsStorage())
                {
                    return ((IStorageAccessor)GetTarget()).GetVarianceExpression();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetRateExpression()
            {
                if (GetKind().IsMatchChain())
                {
                    return GetReference();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetRatioExpression()
            {
                if (GetKind().IsIntSamplingStats())
                {
                    // Each statistics member returns the field: ratio for int sampling, offset for
                    // double sampling, scale for int timing and weight for double timing. These
                    // match the members the ToExpression overloads ask for.
                    return GetReference();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetOffsetExpression()
            {
                if (GetKind().IsDoubleSamplingStats())
                {
                    return GetReference();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetScaleExpression()
            {
                if (GetKind().IsIntTimingStats())
                {
                    return GetReference();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
            
            public virtual System.CodeDom.CodeExpression GetWeightExpression()
            {
                if (GetKind().IsDoubleTimingStats())
                {
                    return GetReference();
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
        }
    }
}
