namespace Package.SQLPackage {
	/// <summary>
	/// Runs a package. Its assembly carries the package's embedded resources, among them the
	/// compression library that CompressionAssemblyLoader loads.
	/// </summary>
	class PackageExecutor {
	}
}
