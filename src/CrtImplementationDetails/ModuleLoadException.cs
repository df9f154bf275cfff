/*
 * Defines the exceptions raised when a C++ module fails to load. The handler variant carries a
 * second, nested exception next to the inner one, for a failure that occurs while the first is
 * being handled. That nested exception is written to and read from serialization data under the
 * key "NestedException", and ToString prints both exceptions in separate marked blocks.
 */
using System;
using System.Runtime.Serialization;
using System.Security;

namespace CrtImplementationDetails
{
    [Serializable]
    class ModuleLoadException : Exception
    {
        public const string Nested =
            "A nested exception occurred after the primary exception " +
            "that caused the C++ module to fail to load.\n";

        // ---------------------------
        // Constructors for exceptions

        protected ModuleLoadException(SerializationInfo info, StreamingContext context)
          : base(info, context)
        { }

        public ModuleLoadException(string message, Exception innerException)
          : base(message, innerException) { }

        public ModuleLoadException(string message)
          : base(message) { }
    }

    [Serializable]
    class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
          : base(info, context)
        {
            // The key must match the one written in GetObjectData, or deserialization cannot find
            // the value.
            NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
        }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException,
                                                   Exception nestedException)
          : base(message, innerException)
        {
            NestedException = nestedException;
        }

        private Exception nestedException;
        public Exception NestedException
        {
            get { return nestedException; }
            set { nestedException = value; }
        }

        private const string formatString =
            "\n{0}: {1}\n" +
            "--- Start of primary exception ---\n" +
            "{2}\n" +
            "--- End of primary exception ---\n" +
            "\n" +
            "--- Start of nested exception ---\n" +
            "{3}\n" +
            "--- End of nested exception ---\n";

        /// <summary>
        /// Replaces the base layout with the type name, the message, and the primary and nested
        /// exceptions between markers. A missing inner or nested exception prints as an empty
        /// block; for example, with no nested exception the nested markers enclose an empty line.
        /// </summary>
        public override string ToString()
        {
            string innerToString = (InnerException != null)
                             ? InnerException.ToString() : String.Empty;

            string nestedToString = (NestedException != null)
                             ? NestedException.ToString() : String.Empty;

            return String.Format(formatString, GetType(),
                                 Message ?? String.Empty,
                                 innerToString ?? String.Empty,
                                 nestedToString ?? String.Empty);
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data is written first so the message and inner exception are stored
            // alongside the extra field.
            base.GetObjectData(info, context);
            info.AddValue("NestedException", NestedException, typeof(Exception));
        }
    }
}
