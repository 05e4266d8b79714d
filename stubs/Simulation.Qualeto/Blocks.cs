// Stands in for the outside simulation library Simulation.Qualeto: only the members that the
// project's code calls, written from those callers.
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Simulation.Qualeto.Blocks
{
    /// <summary>The identity of a transact: its priority, its assembly set and the process that carries it.</summary>
    public sealed class TransactId
    {
        internal TransactId(int priority = 0, TransactId assemblySet = null)
        {
            Priority = priority;
            AssemblySet = assemblySet ?? this;
        }

        public int Priority { get; internal set; }

        /// <summary>The transact whose split copies this one belongs with; itself when not split.</summary>
        public TransactId AssemblySet { get; }

        /// <summary>The process that carries the transact through the blocks just now.</summary>
        internal ProcId Process { get; set; }
    }

    /// <summary>A transact: an identity with a value that goes through the blocks.</summary>
    [Serializable]
    public sealed class Transact<T>
    {
        public Transact(TransactId transactId, T value)
        {
            TransactId = transactId;
            Value = value;
        }

        public TransactId TransactId { get; }

        public T Value { get; }
    }

    /// <summary>A block: it takes a value of A within a process and goes on with a value of B.</summary>
    [Serializable]
    public sealed class Block<A, B>
    {
        public Block(FSharpFunc<Tuple<A, ProcId, ContParams<B>, Point>, Unit> invoke)
        {
            Invoke = invoke;
        }

        public FSharpFunc<Tuple<A, ProcId, ContParams<B>, Point>, Unit> Invoke { get; }
    }

    /// <summary>A generator block: given the block that takes the transacts it makes, it runs as a process.</summary>
    [Serializable]
    public sealed class GeneratorBlock<T>
    {
        public GeneratorBlock(Block<Block<T, Unit>, Unit> invoke)
        {
            Invoke = invoke;
        }

        public Block<Block<T, Unit>, Unit> Invoke { get; }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class BlockModule
    {
        internal static Block<A, B> Create<A, B>(Func<A, ProcId, ContParams<B>, Point, Unit> body) =>
            new Block<A, B>(FuncConvert.FromFunc<Tuple<A, ProcId, ContParams<B>, Point>, Unit>(args =>
            {
                ContParams<B> c = args.Item3;
                if (c.Aux.Id.CancellationActivated)
                {
                    c.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(c.Aux.CCont, null, args.Item4);
                }
                if (args.Item1 is Transact<FSharpMap<string, object>> t)
                    t.TransactId.Process = args.Item2;
                return body(args.Item1, args.Item2, c, args.Item4);
            }));

        /// <summary>The process that runs the block on the value.</summary>
        public static Proc<B> Run<A, B>(A a, Block<A, B> block) =>
            new Proc<B>(FuncConvert.FromFunc<Tuple<ProcId, ContParams<B>, Point>, Unit>(args =>
                block.Invoke.Invoke(Tuple.Create(a, args.Item1, args.Item2, args.Item3))));

        public static Block<T, T> Identity<T>() => Create<T, T>((a, pid, c, p) => FSharpFunc<T, Point>.InvokeFast(c.Cont, a, p));

        /// <summary>The block where transacts leave the model.</summary>
        public static Block<T, Unit> Terminate<T>() => Create<T, Unit>((a, pid, c, p) => FSharpFunc<Unit, Point>.InvokeFast(c.Cont, null, p));

        /// <summary>The block that never lets anything go on.</summary>
        public static Block<A, B> Never<A, B>() => Create<A, B>((a, pid, c, p) =>
        {
            pid.Suspend(FuncConvert.FromFunc<Point, Unit>(q => ProcModule.Resume(c, default(B), q)));
            return null;
        });

        public static Block<Input, B> Map<A, B, Input>(FSharpFunc<A, B> f, Block<Input, A> block) =>
            Create<Input, B>((x, pid, c, p) => block.Invoke.Invoke(Tuple.Create(x, pid, ProcModule.Continue<B, A>(c, (a, q) =>
            {
                B b;
                try
                {
                    b = f.Invoke(a);
                }
                catch (Exception e)
                {
                    return FSharpFunc<Exception, Point>.InvokeFast(c.Aux.ECont, e, q);
                }
                return FSharpFunc<B, Point>.InvokeFast(c.Cont, b, q);
            }), p)));

        public static Block<Input, C> Lift2<A, B, C, Input>(FSharpFunc<A, FSharpFunc<B, C>> f, Block<Input, A> ba, Block<Input, B> bb) =>
            Create<Input, C>((x, pid, c, p) => ba.Invoke.Invoke(Tuple.Create(x, pid, ProcModule.Continue<C, A>(c, (a, q) =>
                bb.Invoke.Invoke(Tuple.Create(x, pid, ProcModule.Continue<C, B>(c, (b, r) =>
                {
                    C value;
                    try
                    {
                        value = FSharpFunc<A, B>.InvokeFast(f, a, b);
                    }
                    catch (Exception e)
                    {
                        return FSharpFunc<Exception, Point>.InvokeFast(c.Aux.ECont, e, r);
                    }
                    return FSharpFunc<C, Point>.InvokeFast(c.Cont, value, r);
                }), q))), p)));

        public static Block<Input, B> Ap<Input, A, B>(Block<Input, FSharpFunc<A, B>> bf, Block<Input, A> ba) =>
            Lift2<FSharpFunc<A, B>, A, B, Input>(FuncConvert.FromFunc<FSharpFunc<A, B>, A, B>((f, a) => f.Invoke(a)), bf, ba);

        /// <summary>The block that runs the first block and then the second.</summary>
        public static Block<A, C> Compose<A, B, C>(Block<A, B> first, Block<B, C> second) =>
            Create<A, C>((a, pid, c, p) => first.Invoke.Invoke(Tuple.Create(a, pid, ProcModule.Continue<C, B>(c, (b, q) =>
                second.Invoke.Invoke(Tuple.Create(b, pid, c, q))), p)));

        /// <summary>The block made of a function from the value, the current time and point to the output.</summary>
        public static Block<A, B> ArrDelegateTimePoint<A, B>(Func<A, double, Point, B> f) =>
            Create<A, B>((a, pid, c, p) =>
            {
                B b;
                try
                {
                    b = f(a, p.Time, p);
                }
                catch (Exception e)
                {
                    return FSharpFunc<Exception, Point>.InvokeFast(c.Aux.ECont, e, p);
                }
                return FSharpFunc<B, Point>.InvokeFast(c.Cont, b, p);
            });

        /// <summary>The block made of a function from the value, the current time and point to a process.</summary>
        public static Block<A, B> ArrCDelegateTimePoint<A, B>(Func<A, double, Point, Proc<B>> f) =>
            Create<A, B>((a, pid, c, p) =>
            {
                Proc<B> m;
                try
                {
                    m = f(a, p.Time, p);
                }
                catch (Exception e)
                {
                    return FSharpFunc<Exception, Point>.InvokeFast(c.Aux.ECont, e, p);
                }
                return ProcModule.Invoke(m, pid, c, p);
            });
    }
}
