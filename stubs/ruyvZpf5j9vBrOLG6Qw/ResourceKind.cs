// Stand-in for the outside resource kind enumeration used by XObYKjf2aApuGcUoUk4.ResourceDescriptor
// (not in this project): only the member the code names.
namespace ruyvZpf5j9vBrOLG6Qw {
    internal enum ResourceKind { Unknown }
}
