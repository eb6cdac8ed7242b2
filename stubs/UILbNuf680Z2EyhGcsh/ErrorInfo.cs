// Stand-in for the outside error record that App.Errors.AppException can carry (not in this
// project): two error codes. AppException never attaches one, so its codes read as zero.
namespace UILbNuf680Z2EyhGcsh {
    internal sealed class ErrorInfo {
        private readonly int first, second;
        public ErrorInfo(int first, int second) { this.first = first; this.second = second; }
        public int hp() { return first; }
        public int ho() { return second; }
    }
}
