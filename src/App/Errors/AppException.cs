/*
 * Carries an optional ErrorInfo with two integer codes next to the usual exception message. When
 * errorInfo is set, Message adds both codes using invariant-culture formatting, and GetObjectData
 * writes them into the serialization stream. When it is null, both code properties return 0,
 * Message falls back to the base text, and serialization adds nothing extra. The static helpers
 * take object parameters and cast inside.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace App.Errors {
    [Serializable]
    internal sealed partial class AppException : SystemException {
        /// <summary>
        /// Source of both codes, so every read below checks it for null first.
        /// </summary>
        private ErrorInfo errorInfo = null;
        /// <summary>
        /// Set by the parameterless and message-only constructors, while the other two constructors
        /// leave it empty.
        /// </summary>
        private string messageText = "";

        public int FirstCode {
            [MethodImpl(MethodImplOptions.NoInlining)] get {
                if (errorInfo != null)
                    return ReadFirstCode(errorInfo);
                return 0;
            }
        }

        public int SecondCode {
            [MethodImpl(MethodImplOptions.NoInlining)] get {
                if (errorInfo != null)
                    return ReadSecondCode(errorInfo);
                return 0;
            }
        }

        public override string Message { [MethodImpl(MethodImplOptions.NoInlining)] get {
            if (errorInfo == null)
                return base.Message;
            // Arguments map to {0} base message, {1} SecondCode and {2} FirstCode, so the second
            // code comes before the first.
            return (string) FormatText(GetInvariantCulture(), ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(24108), new object[] {
                base.Message,
                SecondCode,
                FirstCode
            });
        }}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AppException() : base() {
            messageText = ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(24174);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AppException(string message, Exception innerException) : base(message, innerException) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AppException(string message) : base(message) {
            messageText = message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected AppException(SerializationInfo info, StreamingContext context) : base(info, context) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            // Base fields are written first so that the two code entries are stored next to the
            // standard exception data.
            base.GetObjectData(info, context);
            if (errorInfo == null)
                return;
            // Entries are written under separate names, so readers look them up by name rather
            // than by position.
            AddSerialValue(info, ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(24220), ReadSecondCode(errorInfo));
            AddSerialValue(info, ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(24244), ReadFirstCode(errorInfo));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReadFirstCode(object info) {
            // A non-ErrorInfo argument throws InvalidCastException and null throws
            // NullReferenceException, which is why callers check for null first.
            return ((ErrorInfo) info).GetFirstCode();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReadSecondCode(object info) {
            return ((ErrorInfo) info).GetSecondCode();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetInvariantCulture() {
            return System.Globalization.CultureInfo.InvariantCulture;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatText(object provider, object format, object args) {
            return System.String.Format ((System.IFormatProvider) provider, (System.String) (format), (System.Object[]) (args));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddSerialValue(object info, object name, int value) {
            ((SerializationInfo) info).AddValue ((System.String) (name), value);
        }
    }
}
