// Stand-in for the outside error record that App.Errors.AppException can carry (not in this
// project): two error codes. AppException never attaches one, so its codes read as zero.
namespace App.Errors {
    internal sealed class ErrorInfo {
        private readonly int first, second;
        public ErrorInfo(int first, int second) { this.first = first; this.second = second; }
        public int GetFirstCode() { return first; }
        public int GetSecondCode() { return second; }
    }
}
