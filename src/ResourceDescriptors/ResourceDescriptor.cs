/*
 * Holds a resource's kind, title, location and source. After construction, kind, location and
 * source can be replaced, while title keeps the constructor's value.
 */
using System.Runtime.CompilerServices;

namespace ResourceDescriptors {
    [Registration.RegistrationAttribute(9223372036854775908UL)]
    internal partial class ResourceDescriptor {
        /// <summary>
        /// These defaults are replaced as soon as the constructor runs, because it assigns all four
        /// fields from its arguments, null values included.
        /// </summary>
        private ResourceKind kind = ResourceKind.Unknown;
        private string title = "";
        private string location = "";
        private string source = null;

        public ResourceKind Kind {
            [MethodImpl(MethodImplOptions.NoInlining)] get {
                return kind;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set {
                kind = value;
            }
        }

        public string Location {
            [MethodImpl(MethodImplOptions.NoInlining)] get {
                return location;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set {
                location = value;
            }
        }

        /// <summary>
        /// There is no setter, so the title can only come from the constructor argument.
        /// </summary>
        public string Title {
            [MethodImpl(MethodImplOptions.NoInlining)] get {
                return title;
            }
        }

        public string Source {
            [MethodImpl(MethodImplOptions.NoInlining)] get {
                return source;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set {
                source = value;
            }
        }

        /// <summary>
        /// Only subclasses or code in the same assembly can create descriptors, and the arguments
        /// are stored as given without validation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal ResourceDescriptor(string title, string location, ResourceKind kind, string source) {
            this.title = title;
            this.location = location;
            this.kind = kind;
            this.source = source;
        }
    }
}
