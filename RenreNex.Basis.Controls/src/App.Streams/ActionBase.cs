/*
 * Abstract SamplingTermBase subclass adding nothing but a protected constructor.
 */
using global::System;

using global::App.Expressions;

using global::Expressions;

namespace App.Streams;

public abstract class ActionBase : global::App.Expressions.SamplingTermBase
{
    protected ActionBase()
    {
    }
}
