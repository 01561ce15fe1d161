// Stand-in for the InterstitialCompatibilityPlugin native shim (not rebuilt): called before a video shows; there is no native view to prepare.
public static class InterstitialCompatibilityPlugin {
	public static void InterstitialCompat() {
	}
}
