using Torrimex.Navsuite.AISSharedUI;

namespace Torrimex.Navsuite.SharedLocalModules.AIS {
	/// <summary>
	/// Requests the settings implementation not to expose the unwanted methods to the public
	/// </summary>
	[global::System.Reflection.Obfuscation(Feature = "renaming")]
	public interface IAISSettings : IAISLocalSettings {
		void SetToDefault();
		/// <summary>
		/// Copies this object's values into the supplied AISSettings instance.
		/// </summary>
		void CopyTo( AISSettings settings );
	}
}
