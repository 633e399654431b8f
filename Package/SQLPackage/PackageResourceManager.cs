namespace Package.SQLPackage {
	using System.Resources;

	/// <summary>
	/// Reads the package's properties (PACKAGE_NAME…) from the PackageProperties resources
	/// embedded in the package's assembly.
	/// </summary>
	static class PackageResourceManager {
		private static readonly ResourceManager s_Properties =
			new ResourceManager("Package.SQLPackage.PackageProperties", typeof(PackageExecutor).Assembly);

		public static string GetPackageProperty(string name) {
			return s_Properties.GetString(name);
		}
	}
}
