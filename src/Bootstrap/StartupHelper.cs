/*
 * Declares an empty static class in the Bootstrap namespace that holds no state.
 */
namespace Bootstrap {
	static class StartupHelper {
	}
}
