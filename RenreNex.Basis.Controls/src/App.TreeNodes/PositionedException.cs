/*
 * Exception that wraps an inner error with a message, and also keeps that inner exception in its
 * own field.
 */
using System;

namespace App.TreeNodes;

public class PositionedException : Exception {
    private const string PositionFormat = " (position: {0})";

    private Exception innerError;

    public PositionedException(string message, Exception innerException) : base(message, innerException) { 
        this.innerError = innerException;
    }
}
