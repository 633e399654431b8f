/*
 * Loads a compression library on demand from a resource embedded in the assembly that contains
 * PackageExecutor, and serves it through an assembly-resolve style handler. ResolveAssembly
 * filters requests by name and calls LoadAssembly, which goes through ExtractAndLoadDll. The
 * loaded assembly is cached in m_CompressionAssembly, so later requests return it without reading
 * the resource again.
 */
namespace Package.SQLPackage {
	using System;
	using System.Reflection;

	[System.Serializable]
    class CompressionAssemblyLoader {
		#region Private Members

		private Assembly m_CompressionAssembly;

		#endregion

        #region Private Functions

		private void ExtractAndLoadDll(string name){
			// Once an assembly is cached, later calls return at once, so the resource is read and
			// loaded at most once per instance.
			if (null != m_CompressionAssembly){return;}
			// The resource name is the PACKAGE_NAME package property, a dot, and the file name.
			string resName = PackageResourceManager.GetPackageProperty("PACKAGE_NAME") + "." + name;
			try {
				Assembly autoGenAssembly = Assembly.GetAssembly(typeof(PackageExecutor));
				System.IO.Stream mFile = autoGenAssembly.GetManifestResourceStream(resName);
				if (mFile == null){
					throw new PackageException("Failed to load compression library assembly.");
				}
				// Read Manifest Resource Assembly into byte array
				byte[] buffer1 = new byte[mFile.Length];
				// The whole resource is read with a single Read call, and anything short of its
				// full length counts as a failure.
				if (mFile.Read(buffer1, 0, (int)mFile.Length) != (int)mFile.Length) {
					throw new PackageException("Failed to load compression library assembly.");
				}
				m_CompressionAssembly = AppDomain.CurrentDomain.Load(buffer1);
				if (null == m_CompressionAssembly)
				{
					throw new PackageException("Failed to load compression library assembly.");
				}
			} catch (Exception exc) {
				throw new PackageException(string.Format("Access denied when loading compression library from {0}", exc.Message), exc);
			}
		}

		private Assembly LoadAssembly(){
			//At this point the assembly should have been resolved, or an exception has been thrown
			ExtractAndLoadDll("RedGate.Compression.ZLib.dll");
			return m_CompressionAssembly;
		}

		#endregion

		#region Public Functions

		public Assembly ResolveAssembly(object sender, ResolveEventArgs e){
			// The name match is a substring test on the full requested name, so version and
			// culture parts do not affect it. Any other name gets null, which leaves resolution to
			// other handlers.
			return (e.Name.IndexOf("RedGate.Compression.ZLib") >= 0) ? LoadAssembly() : null;
		}

		#endregion
	}
}
