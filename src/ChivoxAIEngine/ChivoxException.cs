/*
 * An exception that carries an integer ErrorCode beside its message. The parameterless form uses
 * "OK" with CHErrorCode.CH_OK, and the other forms take the code and message from the caller,
 * optionally wrapping an inner exception.
 */
using System;

namespace ChivoxAIEngine
{
    /// <summary>
    /// AIEngine 相关运行错误
    /// </summary>
    public class ChivoxException : ApplicationException
    {
        public readonly int ErrorCode;

        public ChivoxException() : base("OK")
        {
            ErrorCode = (int) CHErrorCode.CH_OK;
        }

        public ChivoxException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ChivoxException(int errorCode, string message, Exception innerException) : base(message, innerException)
        {
            ErrorCode = errorCode;
        }
    }
}
