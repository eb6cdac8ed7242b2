// Stand-in for the outside resource kind enumeration used by ResourceDescriptors.ResourceDescriptor
// (not in this project): only the member the code names.
namespace ResourceDescriptors {
    internal enum ResourceKind { Unknown }
}
