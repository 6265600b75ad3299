using System;
using System.Runtime.Serialization;

/// <summary>
/// This exception is used to indicate some kind of error.
/// </summary>
internal sealed class StoreException : Exception
{
    /// <summary>
    /// Initializes a new instance of the StoreException class.
    /// </summary>
    /// <param name="info">
    /// The SerializationInfo that holds the serialized object data about the exception being thrown.
    /// </param>
    /// <param name="context">
    /// The StreamingContext that contains contextual information about the source or destination.
    /// </param>
    public StoreException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    /// <summary>
    /// Initializes a new instance of the StoreException class.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    /// <param name="inner">The exception that is the cause of the current exception.</param>
    public StoreException(string message, Exception inner) : base(message, inner)
    {
    }

    /// <summary>
    /// Initializes a new instance of the StoreException class with a specified error message.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    public StoreException(string message) : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the StoreException class.
    /// </summary>
    public StoreException() : base()
    {
    }
}
