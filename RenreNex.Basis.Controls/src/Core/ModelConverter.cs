/*
 * Turns typed declarations into model descriptors: ModelConverter builds an Argument for each
 * input and OutputModelConverter builds a Result for each output. Both pair a TypeMask from ToMask
 * with a Status from ToStatus, each chosen by an if-chain over the TypeSymbol variants. Inputs
 * accept every listed variant. Outputs reject plain constants and several other variants with a
 * SyntaxError carrying the declaration's span and name. The list methods convert in order and let
 * the first SyntaxError escape, so a caller gets either a full list or an exception.
 */
using System;
using System.Collections.Generic;
using Blocks;
using CodeDomAdapters;
using ModelGraph;
using Model;
using App.Expressions;

namespace Core {
    public class ModelConverter {
        /// <summary>
        /// The declaration must also be a SourceElement, else the cast throws InvalidCastException.
        /// Arguments are evaluated left to right, so for an unknown type ToMask throws first and
        /// its error is the one reported.
        /// </summary>
        public static Argument Convert(TypedDeclaration declaration) {
            return new Argument(
                declaration.Name,
                new Marker(ToMask(((SourceElement) declaration).Span(), declaration.Name, declaration.Context)),
                ToStatus(((SourceElement) declaration).Span(), declaration.Name, declaration.Context));
        }

        /// <summary>
        /// Empty input gives an empty list; a failing declaration aborts the whole call with no
        /// partial result.
        /// </summary>
        public static IList<Argument> ConvertAll(IList<TypedDeclaration> declarations) {
            IList<Argument> result = new List<Argument>();
            foreach (TypedDeclaration declaration in declarations) {
                result.Add(Convert(declaration));
            }
            return result;
        }

        /// <summary>
        /// A plain variant and its Dynamics variant share a mask, for example IntType and
        /// DynamicsInt both give Sized; only ToStatus tells them apart.
        /// </summary>
        private static TypeMask ToMask(SourceSpan span, string name, TypeSymbol type) {
            if (type is TypeSymbol.Unit2) {
                return TypeMask.Packed;
            } else if (type is TypeSymbol.IntType) {
                return TypeMask.Sized;
            } else if (type is TypeSymbol.FloatType) {
                return TypeMask.Optional;
            } else if (type is TypeSymbol.SamplingStatsInt) {
                return TypeMask.Weak;
            } else if (type is TypeSymbol.SamplingStatsFloat) {
                return TypeMask.Global;
            } else if (type is TypeSymbol.TimingStatsInt) {
                return TypeMask.Lazy;
            } else if (type is TypeSymbol.TimingStatsFloat) {
                return TypeMask.StaticMask;
            } else if (type is TypeSymbol.StringType) {
                return TypeMask.Pooled;
            } else if (type is TypeSymbol.DynamicsInt) {
                return TypeMask.Sized;
            } else if (type is TypeSymbol.DynamicsFloat) {
                return TypeMask.Optional;
            } else if (type is TypeSymbol.DynamicsSamplingStatsInt) {
                return TypeMask.Weak;
            } else if (type is TypeSymbol.DynamicsSamplingStatsFloat) {
                return TypeMask.Global;
            } else if (type is TypeSymbol.DynamicsTimingStatsInt) {
                return TypeMask.Lazy;
            } else if (type is TypeSymbol.DynamicsTimingStatsFloat) {
                return TypeMask.StaticMask;
            } else if (type is TypeSymbol.DynamicsString) {
                return TypeMask.Pooled;
            } else if (type is TypeSymbol.BlockType) {
                return TypeMask.AlignedOptional;
            } else if (type is TypeSymbol.StreamType) {
                return TypeMask.TypedOptional;
            } else if (type is TypeSymbol.SignalType) {
                return TypeMask.RangedOptional;
            } else if (type is TypeSymbol.QueueType) {
                return TypeMask.Boxed;
            } else if (type is TypeSymbol.FacilityType) {
                return TypeMask.LoopedOptional;
            } else if (type is TypeSymbol.StorageType) {
                return TypeMask.Named;
            } else if (type is TypeSymbol.MatchChainType) {
                return TypeMask.Dynamic;
            } else if (type is TypeSymbol.LinkChainType) {
                return TypeMask.CachedOptional;
            } else if (type is TypeSymbol.WrappedType) {
                TypeSymbol.WrappedType wrapped = (TypeSymbol.WrappedType)type;
                // The inner type is converted recursively, so nested wrappers produce nested
                // ClrTypeDescriptor values.
                return new ClrTypeDescriptor(ToMask(span, name, wrapped.Inner));
            } else if (type is TypeSymbol.SizedType) {
                TypeSymbol.SizedType sized = (TypeSymbol.SizedType)type;
                // The element mask comes from the inner type and the size becomes a fixed
                // dimension; a SizedType of FloatType with Size 3 gives ArrayValueType(Optional,
                // FixedDimension(3)).
                return new ArrayValueType(ToMask(span, name, sized.Inner), new FixedDimension(sized.Size));
            } else {
                // Reached by any TypeSymbol that no branch above matches; the message names the
                // parameter, not its type.
                throw new SyntaxError(span, "The following parameter has unknown type: " + name);
            }
        }

        /// <summary>
        /// Plain constants and structural types give Value3, and every Dynamics variant gives
        /// Value4.
        /// </summary>
        private static Status ToStatus(SourceSpan span, string name, TypeSymbol type) {
            if (type is TypeSymbol.Unit2) {
                return Status.Value3;
            } else if (type is TypeSymbol.IntType) {
                return Status.Value3;
            } else if (type is TypeSymbol.FloatType) {
                return Status.Value3;
            } else if (type is TypeSymbol.SamplingStatsInt) {
                return Status.Value3;
            } else if (type is TypeSymbol.SamplingStatsFloat) {
                return Status.Value3;
            } else if (type is TypeSymbol.TimingStatsInt) {
                return Status.Value3;
            } else if (type is TypeSymbol.TimingStatsFloat) {
                return Status.Value3;
            } else if (type is TypeSymbol.StringType) {
                return Status.Value3;
            } else if (type is TypeSymbol.DynamicsInt) {
                return Status.Value4;
            } else if (type is TypeSymbol.DynamicsFloat) {
                return Status.Value4;
            } else if (type is TypeSymbol.DynamicsSamplingStatsInt) {
                return Status.Value4;
            } else if (type is TypeSymbol.DynamicsSamplingStatsFloat) {
                return Status.Value4;
            } else if (type is TypeSymbol.DynamicsTimingStatsInt) {
                return Status.Value4;
            } else if (type is TypeSymbol.DynamicsTimingStatsFloat) {
                return Status.Value4;
            } else if (type is TypeSymbol.DynamicsString) {
                return Status.Value4;
            } else if (type is TypeSymbol.BlockType) {
                return Status.Value3;
            } else if (type is TypeSymbol.StreamType) {
                return Status.Value3;
            } else if (type is TypeSymbol.SignalType) {
                return Status.Value3;
            } else if (type is TypeSymbol.QueueType) {
                return Status.Value3;
            } else if (type is TypeSymbol.FacilityType) {
                return Status.Value3;
            } else if (type is TypeSymbol.StorageType) {
                return Status.Value3;
            } else if (type is TypeSymbol.MatchChainType) {
                return Status.Value3;
            } else if (type is TypeSymbol.LinkChainType) {
                return Status.Value3;
            } else if (type is TypeSymbol.WrappedType) {
                // A wrapped type is Value3 whatever its inner type, unlike a sized type, which
                // takes its inner type's status: a SizedType of DynamicsFloat gives Value4, a
                // WrappedType of DynamicsFloat gives Value3.
                return Status.Value3;
            } else if (type is TypeSymbol.SizedType) {
                TypeSymbol.SizedType sized = (TypeSymbol.SizedType)type;
                return ToStatus(span, name, sized.Inner);
            } else {
                throw new SyntaxError(span, "The following parameter has unknown type: " + name);
            }
        }
    }

    public class OutputModelConverter {
        /// <summary>
        /// This has the same shape as ModelConverter.Convert but builds a Result and uses the
        /// stricter output mappings below.
        /// </summary>
        public static Result ConvertOutput(TypedDeclaration declaration) {
            return new Result(
                declaration.Name,
                new Marker(ToMask(((SourceElement) declaration).Span(), declaration.Name, declaration.Context)),
                ToStatus(((SourceElement) declaration).Span(), declaration.Name, declaration.Context));
        }

        public static IList<Result> ConvertOutputAll(IList<TypedDeclaration> declarations) {
            IList<Result> result = new List<Result>();
            foreach (TypedDeclaration declaration in declarations) {
                result.Add(ConvertOutput(declaration));
            }
            return result;
        }

        /// <summary>
        /// Unit2, every Dynamics variant, BlockType, StreamType, SignalType and ArrayType are
        /// accepted, and each accepted scalar gets the same mask as in ModelConverter.ToMask. Plain
        /// constants throw "Unsupported constant as output", and queue, facility, storage, chain
        /// and wrapped types throw "Unsupported output parameter type".
        /// </summary>
        private static TypeMask ToMask(SourceSpan span, string name, TypeSymbol type) {
            if (type is TypeSymbol.Unit2) {
                return TypeMask.Packed;
            } else if (type is TypeSymbol.IntType) {
                // Plain scalar and statistics constants are refused as outputs; only their
                // Dynamics variants below are accepted.
                throw new SyntaxError(span, "Unsupported constant as output: " + name);
            } else if (type is TypeSymbol.FloatType) {
                throw new SyntaxError(span, "Unsupported constant as output: " + name);
            } else if (type is TypeSymbol.SamplingStatsInt) {
                throw new SyntaxError(span, "Unsupported constant as output: " + name);
            } else if (type is TypeSymbol.SamplingStatsFloat) {
                throw new SyntaxError(span, "Unsupported constant as output: " + name);
            } else if (type is TypeSymbol.TimingStatsInt) {
                throw new SyntaxError(span, "Unsupported constant as output: " + name);
            } else if (type is TypeSymbol.TimingStatsFloat) {
                throw new SyntaxError(span, "Unsupported constant as output: " + name);
            } else if (type is TypeSymbol.StringType) {
                throw new SyntaxError(span, "Unsupported constant as output: " + name);
            } else if (type is TypeSymbol.DynamicsInt) {
                return TypeMask.Sized;
            } else if (type is TypeSymbol.DynamicsFloat) {
                return TypeMask.Optional;
            } else if (type is TypeSymbol.DynamicsSamplingStatsInt) {
                return TypeMask.Weak;
            } else if (type is TypeSymbol.DynamicsSamplingStatsFloat) {
                return TypeMask.Global;
            } else if (type is TypeSymbol.DynamicsTimingStatsInt) {
                return TypeMask.Lazy;
            } else if (type is TypeSymbol.DynamicsTimingStatsFloat) {
                return TypeMask.StaticMask;
            } else if (type is TypeSymbol.DynamicsString) {
                return TypeMask.Pooled;
            } else if (type is TypeSymbol.BlockType) {
                return TypeMask.AlignedOptional;
            } else if (type is TypeSymbol.StreamType) {
                return TypeMask.TypedOptional;
            } else if (type is TypeSymbol.SignalType) {
                return TypeMask.RangedOptional;
            } else if (type is TypeSymbol.QueueType) {
                throw new SyntaxError(span, "Unsupported output parameter type: " + name);
            } else if (type is TypeSymbol.FacilityType) {
                throw new SyntaxError(span, "Unsupported output parameter type: " + name);
            } else if (type is TypeSymbol.StorageType) {
                throw new SyntaxError(span, "Unsupported output parameter type: " + name);
            } else if (type is TypeSymbol.MatchChainType) {
                throw new SyntaxError(span, "Unsupported output parameter type: " + name);
            } else if (type is TypeSymbol.LinkChainType) {
                throw new SyntaxError(span, "Unsupported output parameter type: " + name);
            } else if (type is TypeSymbol.WrappedType) {
                throw new SyntaxError(span, "Unsupported output parameter type: " + name);
            } else if (type is TypeSymbol.ArrayType) {
                TypeSymbol.ArrayType array = (TypeSymbol.ArrayType)type;
                // The element type goes through the same checks, so an array of IntType still
                // fails with the constant error, while an ArrayType of DynamicsInt gives
                // ArrayValueType(Sized, FixedArrayReference(...)).
                return new ArrayValueType(ToMask(span, name, array.Inner), new FixedArrayReference(array.Dimensions));
            } else {
                throw new SyntaxError(span, "The following parameter has unknown type: " + name);
            }
        }

        /// <summary>
        /// This must reject the same cases as ToMask. ToMask runs first in ConvertOutput, so its
        /// errors are the ones a caller sees, but a case accepted there and rejected here still
        /// fails the declaration.
        /// </summary>
        private static Status ToStatus(SourceSpan span, string name, TypeSymbol type) {
            if (type is TypeSymbol.Unit2) {
                return Status.Value3;
            } else if (type is TypeSymbol.IntType) {
                throw new SyntaxError(span, "Unsupported constant as output: " + name);
            } else if (type is TypeSymbol.FloatType) {
                throw new SyntaxError(span, "Unsupported constant as output: " + name);
            } else if (type is TypeSymbol.SamplingStatsInt) {
                throw new SyntaxError(span, "Unsupported constant as output: " + name);
            } else if (type is TypeSymbol.SamplingStatsFloat) {
                throw new SyntaxError(span, "Unsupported constant as output: " + name);
            } else if (type is TypeSymbol.TimingStatsInt) {
                throw new SyntaxError(span, "Unsupported constant as output: " + name);
            } else if (type is TypeSymbol.TimingStatsFloat) {
                throw new SyntaxError(span, "Unsupported constant as output: " + name);
            } else if (type is TypeSymbol.StringType) {
                throw new SyntaxError(span, "Unsupported constant as output: " + name);
            } else if (type is TypeSymbol.DynamicsInt) {
                return Status.Value4;
            } else if (type is TypeSymbol.DynamicsFloat) {
                return Status.Value4;
            } else if (type is TypeSymbol.DynamicsSamplingStatsInt) {
                return Status.Value4;
            } else if (type is TypeSymbol.DynamicsSamplingStatsFloat) {
                return Status.Value4;
            } else if (type is TypeSymbol.DynamicsTimingStatsInt) {
                return Status.Value4;
            } else if (type is TypeSymbol.DynamicsTimingStatsFloat) {
                return Status.Value4;
            } else if (type is TypeSymbol.DynamicsString) {
                return Status.Value4;
            } else if (type is TypeSymbol.BlockType) {
                return Status.Value3;
            } else if (type is TypeSymbol.StreamType) {
                return Status.Value3;
            } else if (type is TypeSymbol.SignalType) {
                return Status.Value3;
            } else if (type is TypeSymbol.QueueType) {
                throw new SyntaxError(span, "Unsupported output parameter type: " + name);
            } else if (type is TypeSymbol.FacilityType) {
                throw new SyntaxError(span, "Unsupported output parameter type: " + name);
            } else if (type is TypeSymbol.StorageType) {
                throw new SyntaxError(span, "Unsupported output parameter type: " + name);
            } else if (type is TypeSymbol.MatchChainType) {
                throw new SyntaxError(span, "Unsupported output parameter type: " + name);
            } else if (type is TypeSymbol.LinkChainType) {
                throw new SyntaxError(span, "Unsupported output parameter type: " + name);
            } else if (type is TypeSymbol.WrappedType) {
                throw new SyntaxError(span, "Unsupported output parameter type: " + name);
            } else if (type is TypeSymbol.ArrayType) {
                TypeSymbol.ArrayType array = (TypeSymbol.ArrayType)type;
                // An array's status is its element type's status; an ArrayType of DynamicsString
                // gives Value4 and one of SignalType gives Value3.
                return ToStatus(span, name, array.Inner);
            } else {
                throw new SyntaxError(span, "The following parameter has unknown type: " + name);
            }
        }
    }
}
