/*
 * Supplies the CodeDom pieces that a code generator needs to emit code against the Qualeto
 * simulation libraries. These pieces are type references for declarations, type reference
 * expressions for calling static members, assignment statements, and expression passthroughs. The
 * class keeps no state, and no method calls another, so the order of calls does not matter. Each
 * type or expression factory builds a new CodeDom object on every call, while the Map and
 * expression hooks return their argument itself. The generic Qualeto types are all closed over one
 * payload type, FSharpMap<string, object>, or over F# Unit, so the references line up when
 * combined.
 */
namespace ModelGraph
{
    using System;
    using System.Collections.Generic;
    using System.CodeDom;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using Simulation.Qualeto;
    using Simulation.Qualeto.Blocks;

    /// <summary>
    /// Supplies the CodeDom type references and type expressions used when emitting code against
    /// the Qualeto libraries. Every member is virtual, so a subclass can redirect individual types
    /// or rewrite the generated expressions and assignments.
    /// </summary>
    public class SimulationCodeTypes
    {
        /// <summary>
        /// The base mapping reports neither nullable nor array handling. A subclass that changes
        /// these flags is expected to also override the Map methods below.
        /// </summary>
        public virtual bool IsNullable()
        {
            // A constant false, with no field or argument read, so the answer is the same for
            // every instance and every call; nothing else in this class consults it.
            return false;
        }
    
        /// <summary>
        /// Like IsNullable, a fixed answer with no dependence on state; changing it in a subclass
        /// affects only callers that read the flag.
        /// </summary>
        public virtual bool IsArray()
        {
            // False here means the base mapping never asks for array handling of the types it
            // produces.
            return false;
        }
    
        /// <summary>
        /// The four Map methods return their argument unchanged here, which makes this base class
        /// an identity mapping.
        /// </summary>
        public virtual System.CodeDom.CodeTypeReference MapTypeReference(System.CodeDom.CodeTypeReference type)
        {
            // The same instance comes back, not a copy, so any later change a caller makes to the
            // result is also visible through the argument.
            return type;
        }
    
        /// <summary>
        /// Kept separate from MapTypeReference so that a subclass can map a type used as a generic
        /// argument differently from one used directly.
        /// </summary>
        public virtual System.CodeDom.CodeTypeReference MapTypeArgument(System.CodeDom.CodeTypeReference type)
        {
            // Passing the argument through leaves generic type arguments exactly as the caller
            // built them.
            return type;
        }
    
        /// <summary>
        /// A separate hook for references that name a base type, so an override can redirect
        /// inheritance targets alone.
        /// </summary>
        public virtual System.CodeDom.CodeTypeReference MapBaseType(System.CodeDom.CodeTypeReference type)
        {
            // Identity, like the other Map methods; the returned reference is the argument object
            // itself.
            return type;
        }
    
        /// <summary>
        /// A separate hook for the type that declares a member, used where a static call or member
        /// access is qualified by its owner.
        /// </summary>
        public virtual System.CodeDom.CodeTypeReference MapDeclaringType(System.CodeDom.CodeTypeReference type)
        {
            // Returned unchanged, so in the base class a declaring type reference passes straight
            // through to the emitted code.
            return type;
        }
    
        public virtual System.CodeDom.CodeTypeReference BooleanType()
        {
            // Built from a Type object, so the reference's BaseType holds the full name
            // System.Boolean rather than a bare or aliased name.
            return new System.CodeDom.CodeTypeReference(typeof(System.Boolean));
        }
    
        /// <summary>
        /// A fresh reference each call, so a caller may change it, for example its ArrayRank,
        /// without touching later results.
        /// </summary>
        public virtual System.CodeDom.CodeTypeReference Int32Type()
        {
            return new System.CodeDom.CodeTypeReference(typeof(System.Int32));
        }
    
        /// <summary>
        /// Double is the numeric type for real-valued model quantities here, matching the double
        /// values the Ref and stats types below wrap.
        /// </summary>
        public virtual System.CodeDom.CodeTypeReference DoubleType()
        {
            return new System.CodeDom.CodeTypeReference(typeof(System.Double));
        }
    
        public virtual System.CodeDom.CodeTypeReference DoubleArrayType()
        {
            // Constructed from typeof(double[]), so CodeDom records it as an array of rank 1 whose
            // element type is System.Double, not as a plain type name.
            return new System.CodeDom.CodeTypeReference(typeof(System.Double[]));
        }
    
        /// <summary>
        /// Transact payloads are always FSharpMap&lt;string, object&gt;. Every block, facility,
        /// link chain, arrival and transact type in this class uses that same payload, so they stay
        /// assignment-compatible in generated code.
        /// </summary>
        public virtual System.CodeDom.CodeTypeReference TransactBlockType()
        {
            // Input and output are both the same Transact type, so this block takes a transact and
            // passes one on to the next block.
            return new System.CodeDom.CodeTypeReference(typeof(Block<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>));
        }
    
        /// <summary>
        /// A sink block consumes transacts and yields F# Unit, so nothing flows out of it.
        /// </summary>
        public virtual System.CodeDom.CodeTypeReference SinkBlockType()
        {
            // The output is F# Unit, which marks the end of a chain: a sink accepts transacts and
            // yields no value.
            return new System.CodeDom.CodeTypeReference(typeof(Block<Transact<FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>));
        }
    
        public virtual System.CodeDom.CodeTypeReference GeneratorBlockType()
        {
            // Only the transact type is given here; a generator block has no input side, unlike
            // the Block types above.
            return new System.CodeDom.CodeTypeReference(typeof(GeneratorBlock<Transact<FSharpMap<string, object>>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference StreamOfArrivalType()
        {
            // A stream of arrivals carries the same payload map as the transacts, so arrivals and
            // transacts hold data of one shape.
            return new System.CodeDom.CodeTypeReference(typeof(Stream<Arrival<FSharpMap<string, object>>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference SignalOfArrivalType()
        {
            // Signal differs from Stream only in the outer generic type; both wrap Arrival over
            // the same payload.
            return new System.CodeDom.CodeTypeReference(typeof(Signal<Arrival<FSharpMap<string, object>>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference SimulationOfUnitType()
        {
            // A simulation closed over Unit is a computation run for its effects, with no result
            // value.
            return new System.CodeDom.CodeTypeReference(typeof(Simulation<Microsoft.FSharp.Core.Unit>));
        }
    
        /// <summary>
        /// Each model resource appears in two forms. A Lazy&lt;T&gt; defers creation of the
        /// resource, and an FSharpRef&lt;T&gt; is a mutable cell that generated code can assign
        /// later.
        /// </summary>
        public virtual System.CodeDom.CodeTypeReference LazyQueueType()
        {
            // Queue is not generic, so unlike Facility and LinkChain it carries no payload type.
            return new System.CodeDom.CodeTypeReference(typeof(System.Lazy<Queue>));
        }
    
        public virtual System.CodeDom.CodeTypeReference QueueRefType()
        {
            // The mutable-cell partner of LazyQueueType; both close over the same Queue type, so a
            // value can move from one to the other.
            return new System.CodeDom.CodeTypeReference(typeof(FSharpRef<Queue>));
        }
    
        public virtual System.CodeDom.CodeTypeReference LazyFacilityType()
        {
            // Facility is closed over the payload map, because it holds transacts, which carry
            // that payload.
            return new System.CodeDom.CodeTypeReference(typeof(System.Lazy<Facility<FSharpMap<string, object>>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference FacilityRefType()
        {
            // Pairs with LazyFacilityType; both must name the same closed Facility type for values
            // to move between them.
            return new System.CodeDom.CodeTypeReference(typeof(FSharpRef<Facility<FSharpMap<string, object>>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference LazyStorageType()
        {
            // Storage is non-generic, like Queue, and so takes no payload argument.
            return new System.CodeDom.CodeTypeReference(typeof(System.Lazy<Storage>));
        }
    
        public virtual System.CodeDom.CodeTypeReference StorageRefType()
        {
            // Mutable cell for a Storage, the counterpart of the lazy form above.
            return new System.CodeDom.CodeTypeReference(typeof(FSharpRef<Storage>));
        }
    
        public virtual System.CodeDom.CodeTypeReference LazyMatchChainType()
        {
            // MatchChain is non-generic, in contrast to LinkChain, which holds payload-carrying
            // transacts.
            return new System.CodeDom.CodeTypeReference(typeof(System.Lazy<MatchChain>));
        }
    
        public virtual System.CodeDom.CodeTypeReference MatchChainRefType()
        {
            // Cell partner of LazyMatchChainType, closed over the same MatchChain type.
            return new System.CodeDom.CodeTypeReference(typeof(FSharpRef<MatchChain>));
        }
    
        public virtual System.CodeDom.CodeTypeReference LazyLinkChainType()
        {
            // LinkChain takes the payload map as its argument, like Facility.
            return new System.CodeDom.CodeTypeReference(typeof(System.Lazy<LinkChain<FSharpMap<string, object>>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference LinkChainRefType()
        {
            // Cell partner of LazyLinkChainType; the closed generic type must match it exactly.
            return new System.CodeDom.CodeTypeReference(typeof(FSharpRef<LinkChain<FSharpMap<string, object>>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference LazyTransactCounterType()
        {
            // TransactCounter is non-generic and needs no payload argument.
            return new System.CodeDom.CodeTypeReference(typeof(System.Lazy<TransactCounter>));
        }
    
        public virtual System.CodeDom.CodeTypeReference TransactCounterRefType()
        {
            // Mutable cell partner of LazyTransactCounterType.
            return new System.CodeDom.CodeTypeReference(typeof(FSharpRef<TransactCounter>));
        }
    
        /// <summary>
        /// The counters and statistics wrap an Qualeto Ref inside the Lazy or FSharpRef, so the
        /// outer cell holds a simulation reference, not a raw number.
        /// </summary>
        public virtual System.CodeDom.CodeTypeReference LazyIntRefType()
        {
            // Two levels of wrapping: the Lazy defers creation of a simulation Ref<int>, and it is
            // that Ref, not the Lazy, that holds the changing integer.
            return new System.CodeDom.CodeTypeReference(typeof(System.Lazy<Ref<System.Int32>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference IntRefType()
        {
            // FSharpRef around Ref<int>: the outer cell can be reassigned, while the inner Ref
            // keeps the simulation value.
            return new System.CodeDom.CodeTypeReference(typeof(FSharpRef<Ref<System.Int32>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference LazyDoubleRefType()
        {
            // The same two-level shape as LazyIntRefType, with double in place of int.
            return new System.CodeDom.CodeTypeReference(typeof(System.Lazy<Ref<System.Double>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference DoubleRefType()
        {
            // Cell form of the double Ref, the partner of LazyDoubleRefType.
            return new System.CodeDom.CodeTypeReference(typeof(FSharpRef<Ref<System.Double>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference LazyIntSamplingStatsRefType()
        {
            // The Ref holds a whole SamplingStats<int> value, so the statistic as a whole is
            // replaced, not a single number.
            return new System.CodeDom.CodeTypeReference(typeof(System.Lazy<Ref<SamplingStats<System.Int32>>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference IntSamplingStatsRefType()
        {
            // Cell partner of LazyIntSamplingStatsRefType.
            return new System.CodeDom.CodeTypeReference(typeof(FSharpRef<Ref<SamplingStats<System.Int32>>>));
        }
    
        /// <summary>
        /// The lazy double sampling-statistics reference type, the partner of
        /// DoubleSamplingStatsRefType below.
        /// </summary>
        public virtual System.CodeDom.CodeTypeReference LazyDoubleSamplingStatsRefType()
        {
            // Same nesting as the int version, with double samples.
            return new System.CodeDom.CodeTypeReference(typeof(System.Lazy<Ref<SamplingStats<System.Double>>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference DoubleSamplingStatsRefType()
        {
            // The three layers are FSharpRef, then Ref, then SamplingStats<double>; each must
            // match the lazy partner's inner types.
            return new System.CodeDom.CodeTypeReference(typeof(FSharpRef<Ref<SamplingStats<System.Double>>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference LazyIntTimingStatsRefType()
        {
            // Timing statistics of an integer quantity, wrapped in a simulation Ref and deferred
            // by Lazy.
            return new System.CodeDom.CodeTypeReference(typeof(System.Lazy<Ref<TimingStats<System.Int32>>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference IntTimingStatsRefType()
        {
            // Cell partner of LazyIntTimingStatsRefType.
            return new System.CodeDom.CodeTypeReference(typeof(FSharpRef<Ref<TimingStats<System.Int32>>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference LazyDoubleTimingStatsRefType()
        {
            // Lazy Ref over timing statistics of a double quantity.
            return new System.CodeDom.CodeTypeReference(typeof(System.Lazy<Ref<TimingStats<System.Double>>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference DoubleTimingStatsRefType()
        {
            // Cell partner of LazyDoubleTimingStatsRefType.
            return new System.CodeDom.CodeTypeReference(typeof(FSharpRef<Ref<TimingStats<System.Double>>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference IntSamplingStatsType()
        {
            // The bare statistics type, with no Ref or cell around it, for places that name the
            // value type itself.
            return new System.CodeDom.CodeTypeReference(typeof(SamplingStats<System.Int32>));
        }
    
        public virtual System.CodeDom.CodeTypeReference DoubleSamplingStatsType()
        {
            // Bare SamplingStats<double>, the unwrapped element of the double sampling Ref types
            // above.
            return new System.CodeDom.CodeTypeReference(typeof(SamplingStats<System.Double>));
        }
    
        public virtual System.CodeDom.CodeTypeReference IntTimingStatsType()
        {
            // Bare TimingStats<int>, the element of the int timing Ref types.
            return new System.CodeDom.CodeTypeReference(typeof(TimingStats<System.Int32>));
        }
    
        public virtual System.CodeDom.CodeTypeReference DoubleTimingStatsType()
        {
            // Bare TimingStats<double>, the element of the double timing Ref types.
            return new System.CodeDom.CodeTypeReference(typeof(TimingStats<System.Double>));
        }
    
        public virtual System.CodeDom.CodeTypeReference StringType()
        {
            // String is not a payload type here: the payload map is keyed by string, but this
            // reference serves plain string values.
            return new System.CodeDom.CodeTypeReference(typeof(System.String));
        }
    
        public virtual System.CodeDom.CodeTypeReference TransactModuleType()
        {
            // Names TransactModule as a type for declarations; TransactModuleExpression below
            // names the same type as an expression for static calls.
            return new System.CodeDom.CodeTypeReference(typeof(TransactModule));
        }
    
        /// <summary>
        /// These result reference types come from RenreNex.Lang.Simulations, not from Qualeto.
        /// They are the handles through which generated code hands values back to the host.
        /// </summary>
        public virtual System.CodeDom.CodeTypeReference DoubleResultRefType()
        {
            // A concrete, non-generic result type; each result kind below has its own class rather
            // than one generic parameter.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultDoubleRef));
        }
    
        public virtual System.CodeDom.CodeTypeReference QueueResultRefType()
        {
            // Result handle for a queue, mirroring the Queue resource above.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultQueueRef));
        }
    
        public virtual System.CodeDom.CodeTypeReference DictionaryFacilityResultRefType()
        {
            // Closed over no type argument, unlike Facility, so this one handle type stands for
            // facility results of any shape.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultDictionaryFacilityRef));
        }
    
        public virtual System.CodeDom.CodeTypeReference StorageResultRefType()
        {
            // Result handle for a Storage resource.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultStorageRef));
        }
    
        public virtual System.CodeDom.CodeTypeReference DictionaryLinkChainResultRefType()
        {
            // Result handle for link chains, named like the facility one because both resources
            // carry the payload map.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultDictionaryLinkChainRef));
        }
    
        public virtual System.CodeDom.CodeTypeReference TransactCounterResultRefType()
        {
            // Result handle for a TransactCounter.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultTransactCounterRef));
        }
    
        public virtual System.CodeDom.CodeTypeReference IntegerSamplingStatsResultRefType()
        {
            // Result handle for integer sampling statistics; the double form follows.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultIntegerSamplingStatsRef));
        }
    
        public virtual System.CodeDom.CodeTypeReference DoubleSamplingStatsResultRefType()
        {
            // Double sampling statistics result handle.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultDoubleSamplingStatsRef));
        }
    
        public virtual System.CodeDom.CodeTypeReference IntegerTimingStatsResultRefType()
        {
            // Integer timing statistics result handle.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultIntegerTimingStatsRef));
        }
    
        public virtual System.CodeDom.CodeTypeReference DoubleTimingStatsResultRefType()
        {
            // Double timing statistics result handle.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultDoubleTimingStatsRef));
        }
    
        /// <summary>
        /// The generic result reference is closed over six element types: int, double, and sampling
        /// and timing statistics of each.
        /// </summary>
        public virtual System.CodeDom.CodeTypeReference ReferenceComputationIntRefType()
        {
            // One generic result type closed over int; the five methods after this one close the
            // same generic definition over the other element types.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultReferenceComputationRef<System.Int32>));
        }
    
        public virtual System.CodeDom.CodeTypeReference ReferenceComputationDoubleRefType()
        {
            // The same generic result reference closed over double.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultReferenceComputationRef<System.Double>));
        }
    
        public virtual System.CodeDom.CodeTypeReference ReferenceComputationSamplingIntStatsRefType()
        {
            // Closed over SamplingStats<int>, matching the element of IntSamplingStatsRefType.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultReferenceComputationRef<SamplingStats<System.Int32>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference ReferenceComputationSamplingDoubleStatsRefType()
        {
            // Closed over SamplingStats<double>.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultReferenceComputationRef<SamplingStats<System.Double>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference ReferenceComputationTimingIntStatsRefType()
        {
            // Closed over TimingStats<int>.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultReferenceComputationRef<TimingStats<System.Int32>>));
        }
    
        public virtual System.CodeDom.CodeTypeReference ReferenceComputationTimingDoubleStatsRefType()
        {
            // Closed over TimingStats<double>.
            return new System.CodeDom.CodeTypeReference(typeof(RenreNex.Lang.Simulations.SimulationResultReferenceComputationRef<TimingStats<System.Double>>));
        }
    
        /// <summary>
        /// Type reference expressions let generated code call static members on a type. Qualeto's F#
        /// modules appear here as the compiled ...Module classes.
        /// </summary>
        public virtual System.CodeDom.CodeTypeReferenceExpression ArrivalTypeExpression()
        {
            // A generic class must be named with its type arguments to reach its static members,
            // so Arrival is closed over the payload map here too.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression TransactTypeExpression()
        {
            // Transact closed over the payload map, matching the Transact arguments in the block
            // type references above.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression TransactModuleExpression()
        {
            // Expression form of TransactModule, used as the target of static method invocations.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.TransactModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression SimulationModuleExpression()
        {
            // The compiled module class holding the simulation functions, reached through static
            // calls.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.SimulationModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression EventiveModuleExpression()
        {
            // Expression for the Eventive module, alongside the Simulation and Proc modules.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.EventiveModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression ProcTypeExpression()
        {
            // Proc closed over Unit, so static members are reached on the process type whose
            // result carries no value.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit>));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression ProcModuleExpression()
        {
            // The Proc module, where process functions live as static members.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.ProcModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression BlockModuleExpression()
        {
            // Block functions live on BlockModule, and extra ones on BlockExtraModule below.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.BlockModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression BlockExtraModuleExpression()
        {
            // Separate target for additional block functions.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.BlockExtraModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression BlocksExpression()
        {
            // Blocks is named without a generic argument here; its static members are reached
            // directly.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.Blocks));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression GeneratorBlockModuleExpression()
        {
            // Functions for generator blocks, the counterpart of GeneratorBlockType.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.GeneratorBlockModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression StreamModuleExpression()
        {
            // Stream functions, with StreamExtraModule as the extra set below.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.StreamModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression StreamExtraModuleExpression()
        {
            // Additional stream functions.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.StreamExtraModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression SignalModuleExpression()
        {
            // Signal functions.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.SignalModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression SignalExtraModuleExpression()
        {
            // Additional signal functions.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.SignalExtraModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression QueueTypeExpression()
        {
            // The Queue type itself, for static members on the class rather than the module.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.Queue));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression QueueModuleExpression()
        {
            // Queue functions on the module class.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.QueueModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression FacilityTypeExpression()
        {
            // Facility must carry the payload argument to be named as an expression, as with
            // Arrival.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>>));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression FacilityModuleExpression()
        {
            // Facility functions on the module.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.FacilityModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression FacilityExtraModuleExpression()
        {
            // Additional facility functions.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.FacilityExtraModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression StorageTypeExpression()
        {
            // Non-generic Storage, named directly.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.Storage));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression StorageModuleExpression()
        {
            // Storage functions on the module.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.StorageModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression MatchChainTypeExpression()
        {
            // Non-generic MatchChain type expression.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.MatchChain));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression MatchChainModuleExpression()
        {
            // MatchChain functions.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.MatchChainModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression LinkChainTypeExpression()
        {
            // LinkChain closed over the payload map, as in LazyLinkChainType.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.LinkChain<Microsoft.FSharp.Collections.FSharpMap<string, object>>));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression LinkChainModuleExpression()
        {
            // LinkChain functions.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.LinkChainModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression TransactCounterTypeExpression()
        {
            // TransactCounter type expression.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.TransactCounter));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression TransactCounterModuleExpression()
        {
            // TransactCounter functions.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Blocks.TransactCounterModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression RefIntExpression()
        {
            // Ref is generic, so each element type needs its own closed expression; this one and
            // the five after it cover int, double and the four statistics types.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Ref<System.Int32>));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression RefDoubleExpression()
        {
            // Ref closed over double.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Ref<System.Double>));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression RefSamplingIntStatsExpression()
        {
            // Ref closed over integer sampling statistics.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<System.Int32>>));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression RefSamplingDoubleStatsExpression()
        {
            // Ref closed over double sampling statistics.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<System.Double>>));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression RefTimingIntStatsExpression()
        {
            // Ref closed over integer timing statistics.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<System.Int32>>));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression RefTimingDoubleStatsExpression()
        {
            // Ref closed over double timing statistics.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<System.Double>>));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression RefModuleExpression()
        {
            // Non-generic module with the Ref functions, unlike the closed Ref types above.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.RefModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression RefExtraModuleExpression()
        {
            // Additional Ref functions.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.RefExtraModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression SamplingStatsModuleExpression()
        {
            // Functions over sampling statistics, for both the int and double forms.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.SamplingStatsModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression TimingStatsModuleExpression()
        {
            // Functions over timing statistics.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.TimingStatsModule));
        }
    
        public virtual System.CodeDom.CodeTypeReferenceExpression ProcWorkflowExpression()
        {
            // ProcWorkflow is named as a type expression, the target for reaching its static
            // members from generated code.
            return new System.CodeDom.CodeTypeReferenceExpression(typeof(Simulation.Qualeto.ProcWorkflow));
        }
    
        /// <summary>
        /// Both assignment factories emit a plain assignment in the base class. Callers choose
        /// between them so that a subclass can treat value assignments differently.
        /// </summary>
        public virtual System.CodeDom.CodeStatement CreateAssignment(System.CodeDom.CodeExpression left, System.CodeDom.CodeExpression right)
        {
            // The return type is CodeStatement, not CodeAssignStatement, so an override may return
            // any statement kind, not only an assignment.
            return new System.CodeDom.CodeAssignStatement(left, right);
        }
    
        public virtual System.CodeDom.CodeStatement CreateAssignmentValue(System.CodeDom.CodeExpression left, System.CodeDom.CodeExpression right)
        {
            // Same body as CreateAssignment; the two differ only in which hook a subclass
            // overrides.
            return new System.CodeDom.CodeAssignStatement(left, right);
        }
    
        /// <summary>
        /// Identity in the base class. It is the hook where a subclass can wrap an expression, or
        /// an expression used as a value.
        /// </summary>
        public virtual System.CodeDom.CodeExpression MapExpression(System.CodeDom.CodeExpression expression)
        {
            // The argument itself is returned, so an override that wraps it must build a new
            // expression around it.
            return expression;
        }
    
        public virtual System.CodeDom.CodeExpression MapExpressionValue(System.CodeDom.CodeExpression expression)
        {
            // Identity as well; kept separate so value uses of an expression can be mapped on
            // their own.
            return expression;
        }
    
        /// <summary>
        /// Inserts name as an extra segment just before the last simple name of the type. For
        /// "A.B.C" with name "N" the result is "A.B.N.C".
        /// </summary>
        protected System.CodeDom.CodeTypeReference QualifyTypeName(System.CodeDom.CodeTypeReference type, string name)
        {
            // Only BaseType is read, so ArrayRank and TypeArguments on the argument play no part
            // in where the new segment goes.
            string baseType = type.BaseType;
            // A backtick marks a generic arity suffix. Dots after it belong to type arguments, so
            // the search for the last dot stops at the tick. For example, "A.B`1" with "N" gives
            // "A.N.B`1".
            int tick = baseType.IndexOf('`');
            // Declared here and assigned inside the conditional below. For "X.Y.List`1" with "N",
            // the tick is at 8, the last dot before it is at 3, and the result is "X.Y.N.List`1".
            int dot;
            // If the name has no dot, the original reference is returned unchanged. Otherwise a
            // new reference is built from the string alone, so any TypeArguments set on the
            // original are not copied to it.
            return (tick < 0) ? (((dot = baseType.LastIndexOf('.')) < 0) ? type : new System.CodeDom.CodeTypeReference(baseType.Substring(0, 1 + dot) + name + "." + baseType.Substring(1 + dot))) : (((dot = baseType.LastIndexOf('.', tick)) < 0) ? type : new System.CodeDom.CodeTypeReference(baseType.Substring(0, 1 + dot) + name + "." + baseType.Substring(1 + dot)));
        }
    }
}
