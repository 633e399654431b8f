namespace Package.SQLPackage {
	using System;

	/// <summary>
	/// An error raised while a package runs.
	/// </summary>
	[Serializable]
	class PackageException : Exception {
		public PackageException(string message) : base(message) {
		}

		public PackageException(string message, Exception innerException) : base(message, innerException) {
		}
	}
}
